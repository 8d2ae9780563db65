#!/usr/bin/env python3
"""SQL Server stand-in: not SQL Server. It speaks just enough TDS 7.4 on localhost, without
encryption, for System.Data.SqlClient to log in, run batches, sp_executesql, transactions and
SqlBulkCopy. Each database (Initial Catalog) is the SQLite file <dir>/<catalog>.db; the SQL Server
catalog views that the library reads (sysobjects, sys.tables, sys.foreign_keys,
INFORMATION_SCHEMA.COLUMNS, schema_name) are SQLite views and functions over that file.

usage: tds_server.py PORT DIR
"""
import re
import socketserver
import sqlite3
import struct
import sys
import threading

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1 general, case-insensitive
PACKET = 4096
VIEWS = """
CREATE TEMP VIEW sysobjects AS SELECT name COLLATE NOCASE AS name, 'U' AS xtype
    FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%';
CREATE TEMP VIEW sys_tables AS SELECT name, name AS object_id, 1 AS schema_id FROM sysobjects;
CREATE TEMP VIEW sys_foreign_keys AS SELECT t.name || '.' || f.id AS object_id,
    t.name AS parent_object_id, f."table" AS referenced_object_id
    FROM sysobjects t, pragma_foreign_key_list(t.name) f;
CREATE TEMP VIEW INFORMATION_SCHEMA_COLUMNS AS SELECT t.name AS TABLE_NAME, c.name AS COLUMN_NAME,
    c.cid + 1 AS ORDINAL_POSITION, c.type AS DATA_TYPE
    FROM sysobjects t, pragma_table_info(t.name) c;
"""


def b_varchar(s):
    return bytes([len(s)]) + s.encode('utf-16-le')


def us_varchar(s):
    return struct.pack('<H', len(s)) + s.encode('utf-16-le')


def done(token=0xFD, status=0, count=None):
    if count is not None:
        status |= 0x10
    return struct.pack('<BHHQ', token, status, 0, count or 0)


def envchange(kind, new, old=b''):
    body = bytes([kind]) + new + old
    return struct.pack('<BH', 0xE3, len(body)) + body


def type_of(decl):
    """TDS type for a SQLite declared type or a Python value."""
    d = decl.upper() if isinstance(decl, str) else ''
    if decl is bool or 'BIT' in d:
        return 'bit'
    if 'BIGINT' in d:
        return 'int8'
    if decl is int or 'INT' in d:
        return 'int4'
    if decl is float or any(k in d for k in ('REAL', 'FLOA', 'DOUB', 'DEC', 'NUM', 'MONEY')):
        return 'float'
    if decl is bytes or 'BLOB' in d or 'BINARY' in d:
        return 'bin'
    return 'str'


def col_info(name, kind):
    ti = {'bit': b'\x68\x01', 'int4': b'\x26\x04', 'int8': b'\x26\x08', 'float': b'\x6D\x08',
          'bin': b'\xA5\x40\x1F', 'str': b'\xE7\x40\x1F' + COLLATION}[kind]
    return struct.pack('<IH', 0, 0x09) + ti + b_varchar(name)


def encode(kind, v):
    if kind in ('str', 'bin'):
        if v is None:
            return b'\xFF\xFF'
        data = str(v).encode('utf-16-le') if kind == 'str' else bytes(v)
        return struct.pack('<H', len(data)) + data
    if v is None:
        return b'\x00'
    if kind == 'float':
        return b'\x08' + struct.pack('<d', float(v))
    if kind == 'bit':
        return b'\x01' + bytes([1 if v else 0])
    return (b'\x04' + struct.pack('<i', v)) if kind == 'int4' else (b'\x08' + struct.pack('<q', v))


def result_set(names, kinds, rows, token=0xFD):
    out = struct.pack('<BH', 0x81, len(names)) + b''.join(col_info(n, k) for n, k in zip(names, kinds))
    for r in rows:
        out += b'\xD1' + b''.join(encode(k, v) for k, v in zip(kinds, r))
    return out + done(token, 0x01, len(rows))


def last(out):
    """Clears the 'more results' bit of the DONE token that ends out."""
    return out[:-12] + struct.pack('<H', struct.unpack('<H', out[-12:-10])[0] & ~1) + out[-10:]


def kinds_of(rows, ncols):
    kinds = []
    for i in range(ncols):
        seen = {type_of(type(r[i])) for r in rows if r[i] is not None}
        if seen <= {'int4', 'int8'} and any(not -2**31 <= r[i] < 2**31 for r in rows if r[i] is not None):
            seen = {'int8'}
        kinds.append(seen.pop() if len(seen) == 1 else ('float' if seen == {'int4', 'float'} else 'str'))
    return kinds


def split_sql(sql):
    parts, cur, quote = [], '', None
    for ch in sql:
        if quote:
            quote = None if ch == quote else quote
        elif ch in '\'"[':
            quote = ']' if ch == '[' else ch
        elif ch == ';':
            parts.append(cur)
            cur = ''
            continue
        cur += ch
    return [p for p in parts + [cur] if p.strip()]


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        self.pos += n
        return self.data[self.pos - n:self.pos]

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))

    def text(self, nbytes):
        return self.take(nbytes).decode('utf-16-le')

    def type_info(self):
        """Reads a TYPE_INFO: INTN, BITN, FLTN, NVARCHAR, BIGVARCHAR, BIGVARBIN or BIGBINARY."""
        t = self.unpack('<B')[0]
        if t not in (0x26, 0x68, 0x6D, 0xE7, 0xA7, 0xA5, 0xAD):
            raise ValueError('unsupported type 0x%02X' % t)
        maxlen = self.unpack('<B' if t in (0x26, 0x68, 0x6D) else '<H')[0]
        if t in (0xE7, 0xA7):
            self.take(5)
        return t, maxlen

    def value(self, t, maxlen):
        return self.fixed(t) if t in (0x26, 0x68, 0x6D) else self.var(t, maxlen)

    def fixed(self, t):
        n = self.unpack('<B')[0]
        if n == 0:
            return None
        raw = self.take(n)
        if t == 0x6D:
            return struct.unpack('<d' if n == 8 else '<f', raw)[0]
        return int.from_bytes(raw, 'little', signed=True)

    def var(self, t, maxlen):
        if maxlen == 0xFFFF:                 # PLP
            total = self.unpack('<Q')[0]
            if total == 0xFFFFFFFFFFFFFFFF:
                return None
            raw = b''
            while True:
                n = self.unpack('<I')[0]
                if n == 0:
                    break
                raw += self.take(n)
        else:
            n = self.unpack('<H')[0]
            if n == 0xFFFF:
                return None
            raw = self.take(n)
        if t == 0xE7:
            return raw.decode('utf-16-le')
        return raw.decode('latin-1') if t == 0xA7 else raw


class Session(socketserver.BaseRequestHandler):
    def setup(self):
        self.db = None
        self.bulk_table = None

    def recv_message(self):
        data, ptype = b'', None
        while True:
            head = self.recv_exact(8)
            if not head:
                return None, None
            ptype, status, length = struct.unpack('>BBH', head[:4])
            data += self.recv_exact(length - 8)
            if status & 0x01:
                return ptype, data

    def recv_exact(self, n):
        buf = b''
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                return b''
            buf += chunk
        return buf

    def send(self, payload, ptype=0x04):
        chunks = [payload[i:i + PACKET - 8] for i in range(0, len(payload), PACKET - 8)] or [b'']
        for i, c in enumerate(chunks):
            last = 1 if i == len(chunks) - 1 else 0
            self.request.sendall(struct.pack('>BBHHBB', ptype, last, len(c) + 8, 0, i + 1, 0) + c)

    def handle(self):
        while True:
            ptype, data = self.recv_message()
            if ptype is None:
                break
            try:
                reply = {0x12: self.prelogin, 0x10: self.login, 0x01: self.batch, 0x03: self.rpc,
                         0x0E: self.tm, 0x07: self.bulkload, 0x06: lambda d: done(status=0x20)}[ptype](data)
            except Exception as e:  # reported to the client as a SQL error
                reply = self.error(str(e))
            self.send(reply)
        if self.db:
            self.db.close()

    def error(self, msg):
        body = struct.pack('<iBB', 50000, 1, 16) + us_varchar(msg) + b_varchar('stub') + b_varchar('') + struct.pack('<i', 1)
        return struct.pack('<BH', 0xAA, len(body)) + body + done(status=0x02)

    def prelogin(self, data):
        opts = [(0, bytes([14, 0, 0, 0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b''), (4, b'\x00')]
        offset, head, body = 5 * len(opts) + 1, b'', b''
        for tok, val in opts:
            head += struct.pack('>BHH', tok, offset + len(body), len(val))
            body += val
        return head + b'\xFF' + body

    def login(self, data):
        ib, cch = struct.unpack('<HH', data[68:72])
        name = data[ib:ib + cch * 2].decode('utf-16-le') or 'master'
        self.db = sqlite3.connect('%s/%s.db' % (DIR, re.sub(r'[^\w]', '_', name)),
                                  isolation_level=None, check_same_thread=False)
        self.db.execute('PRAGMA foreign_keys = ON')
        self.db.executescript(VIEWS)
        self.db.create_function('schema_name', 1, lambda _id: 'dbo')
        ack = struct.pack('<B', 1) + bytes([0x74, 0, 0, 4]) + b_varchar('stub') + bytes([14, 0, 0, 0])
        return (envchange(1, b_varchar(name), b_varchar('master'))
                + envchange(7, bytes([5]) + COLLATION, b'\x00')
                + envchange(4, b_varchar(str(PACKET)), b_varchar(str(PACKET)))
                + struct.pack('<BH', 0xAD, len(ack)) + ack + done())

    def skip_headers(self, data):
        return data[struct.unpack('<I', data[:4])[0]:]

    def run(self, sql, params=None, token=0xFD):
        m = re.match(r'\s*select @@trancount; SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF', sql, re.S)
        if m:
            return self.bulk_metadata(m.group(1))
        m = re.match(r'\s*insert bulk (\S+)', sql, re.I)
        if m:
            self.bulk_table = m.group(1)
            return done(token)
        sql = re.sub(r'\bsys\.', 'sys_', sql)
        sql = re.sub(r'INFORMATION_SCHEMA\.COLUMNS', 'INFORMATION_SCHEMA_COLUMNS', sql, flags=re.I)
        out = b''
        for stmt in split_sql(sql):
            cur = self.db.execute(stmt, {k.lstrip('@'): v for k, v in (params or {}).items()
                                         if re.search(re.escape(k) + r'\b', stmt)})
            if cur.description:
                rows = cur.fetchall()
                out += result_set([d[0] for d in cur.description], kinds_of(rows, len(cur.description)), rows, token)
            else:
                out += done(token, 0x01, max(cur.rowcount, 0))
        return out or done(token, 0x01)

    def table_columns(self, name):
        name = name.split('.')[-1].strip('[]').replace(']]', ']')
        cols = self.db.execute('SELECT name, type FROM pragma_table_info(?)', (name,)).fetchall()
        if not cols:
            raise ValueError("Invalid object name '%s'." % name)
        return name, cols

    def bulk_metadata(self, table):
        _, cols = self.table_columns(table)
        meta = struct.pack('<BH', 0x81, len(cols)) + b''.join(col_info(n, type_of(t)) for n, t in cols)
        collations = [(i + 1, n, COLLATION if type_of(t) == 'str' else None, None) for i, (n, t) in enumerate(cols)]
        return (result_set(['trancount'], ['int4'], [(1 if self.db.in_transaction else 0,)])
                + meta + done(0xFD, 0x01, 0)
                + result_set(['colid', 'name', 'tds_collation', 'collation_name'],
                             ['int4', 'str', 'bin', 'str'], collations))

    def batch(self, data):
        return last(self.run(self.skip_headers(data).decode('utf-16-le')))

    def rpc(self, data):
        r = Reader(self.skip_headers(data))
        if r.unpack('<H')[0] != 0xFFFF or r.unpack('<H')[0] != 10:
            raise ValueError('only sp_executesql is served')
        r.take(2)
        params = []
        while r.pos < len(r.data):
            name = r.text(r.unpack('<B')[0] * 2)
            r.take(1)
            params.append((name, r.value(*r.type_info())))
        body = self.run(params[0][1], dict(params[2:]), 0xFF)
        return body + struct.pack('<Bi', 0x79, 0) + done(0xFE)

    def tm(self, data):
        kind = struct.unpack('<H', self.skip_headers(data)[:2])[0]
        desc = bytes([8]) + struct.pack('<Q', id(self))
        if kind == 5:
            self.db.execute('BEGIN')
            return envchange(8, desc, b'\x00') + done()
        self.db.execute('COMMIT' if kind == 7 else 'ROLLBACK')
        return envchange(9 if kind == 7 else 10, b'\x00', desc) + done()

    def bulkload(self, data):
        r = Reader(data)
        assert r.unpack('<B')[0] == 0x81
        cols = []
        for _ in range(r.unpack('<H')[0]):
            r.take(6)
            info = r.type_info()
            cols.append((r.text(r.unpack('<B')[0] * 2), info))
        rows = []
        while r.unpack('<B')[0] == 0xD1:
            rows.append([r.value(*info) for _, info in cols])
        table, _ = self.table_columns(self.bulk_table)
        names = ', '.join('[%s]' % n.replace(']', ']]') for n, _ in cols)
        self.db.executemany('INSERT INTO [%s] (%s) VALUES (%s)' % (table.replace(']', ']]'), names,
                                                                   ', '.join('?' * len(cols))), rows)
        return done(count=len(rows))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    DIR = sys.argv[2]
    with Server(('127.0.0.1', int(sys.argv[1])), Session) as server:
        server.serve_forever()
