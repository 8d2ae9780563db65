#!/usr/bin/env python3
"""Payment terminal stand-in: not a real terminal. It answers the host on one end of a virtual
serial pair (made by socat) the way the library's Ingenico class expects: ACK to ENQ, ACK to a
STX data ETX LRC frame whose LRC is right (NAK otherwise), and after EOT it waits a second, sends
ENQ and, once the host ACKs, the result frame STX + till number + status '0' + amount + ETX + LRC
for the amount it was sent.

usage: tpe_terminal.py DEVICE
"""
import os
import sys
import termios
import time

STX, ETX, EOT, ENQ, ACK, NAK = b'\x02', b'\x03', b'\x04', b'\x05', b'\x06', b'\x15'


def lrc(data):
    value = 0
    for b in data + ETX:
        value ^= b
    return bytes([value])


def main(device):
    fd = os.open(device, os.O_RDWR | os.O_NOCTTY)
    attrs = termios.tcgetattr(fd)
    attrs[3] &= ~(termios.ICANON | termios.ECHO)
    termios.tcsetattr(fd, termios.TCSANOW, attrs)
    buf, last = b'', None
    while True:
        buf += os.read(fd, 256)
        while buf:
            if buf[:1] == ENQ:
                os.write(fd, ACK)
                buf = buf[1:]
            elif buf[:1] == STX:
                end = buf.find(ETX)
                if end < 0 or len(buf) < end + 2:
                    break
                data, check, buf = buf[1:end], buf[end + 1:end + 2], buf[end + 2:]
                ok = lrc(data) == check
                if ok:
                    last = data
                os.write(fd, ACK if ok else NAK)
            elif buf[:1] == EOT:
                buf = buf[1:]
                if last:
                    time.sleep(1)
                    os.write(fd, ENQ)
                    while os.read(fd, 1) != ACK:
                        pass
                    reply = last[:2] + b'0' + last[2:10]
                    time.sleep(0.2)
                    os.write(fd, STX + reply + ETX + lrc(reply))
                    last = None
            else:
                buf = buf[1:]


if __name__ == '__main__':
    main(sys.argv[1])
