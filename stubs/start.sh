# Sourced by example/run.sh and tests/run.sh: starts on this machine the SQL Server stand-in
# (tds_server.py, port 14330), a real FTP server (pyftpdlib, port 2121, user cynevo), and two
# virtual serial pairs from socat, the payment terminal stand-in (tpe_terminal.py) on the first
# and nothing on the second. Mono is run with the pty_serial.so shim preloaded, and its event log
# kept in files under $RUN/eventlog. All stop on exit.
STUBS=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
RUN=/tmp/cyneVo
rm -rf "$RUN" && mkdir -p "$RUN/db" "$RUN/ftp"
gcc -shared -fPIC -o "$RUN/pty_serial.so" "$STUBS/pty_serial.c" -ldl
/usr/bin/python3 "$STUBS/tds_server.py" 14330 "$RUN/db" &
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d "$RUN/ftp" -u cynevo -P cynevo >"$RUN/ftp.log" 2>&1 &
socat pty,raw,echo=0,link="$RUN/tpe0" pty,raw,echo=0,link="$RUN/tpe1" &
socat pty,raw,echo=0,link="$RUN/idle0" pty,raw,echo=0,link="$RUN/idle1" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
for i in $(seq 50); do
    [ -e "$RUN/tpe1" ] && [ -e "$RUN/idle1" ] && (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null \
        && (exec 3<>/dev/tcp/127.0.0.1/2121) 2>/dev/null && break
    sleep 0.2
done
/usr/bin/python3 "$STUBS/tpe_terminal.py" "$RUN/tpe1" &
run_mono() { LD_PRELOAD="$RUN/pty_serial.so" mono "$@"; }
export CYNEVO_SQL=127.0.0.1,14330 CYNEVO_FTP=127.0.0.1:2121 CYNEVO_FTP_DIR="$RUN/ftp" \
    CYNEVO_TPE="$RUN/tpe0" CYNEVO_TPE_IDLE="$RUN/idle0" MONO_EVENTLOG_TYPE="local:$RUN/eventlog"
