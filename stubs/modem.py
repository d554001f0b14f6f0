#!/usr/bin/env python3
"""Stand-in for a dial-up modem on a serial line (tests and tries only).

Usage: python3 stubs/modem.py LINK_PATH

Opens a pseudo-terminal and links its slave to LINK_PATH, which a SerialLink then uses as its
port name (with stubs/libptyioctl.so preloaded, so that Mono can open a pty). It answers what
SerialLink sends, in the "\\r\\nOK\\r\\n" form:
- ATD followed by T or P and a number: connects TCP to 127.0.0.1:<number> and answers CONNECT,
  or NO CARRIER when nothing listens there; the "phone number" is a loopback port;
- ATH0 hangs up; ATH1 and every other AT command: OK;
- in data mode, bytes are relayed both ways between the line and the TCP peer; "+++" answers
  OK and goes back to command mode; a peer that closes gives NO CARRIER.
Runs until it is killed; the link is removed then.
"""
import os
import pty
import select
import signal
import socket
import sys
import tty


class Modem:
    def __init__(self, line):
        self.line = line
        self.peer = None
        self.data_mode = False
        self.command = b""

    def reply(self, text):
        os.write(self.line, b"\r\n" + text.encode("ascii") + b"\r\n")

    def hang_up(self):
        if self.peer:
            self.peer.close()
        self.peer = None
        self.data_mode = False

    def dial(self, number):
        try:
            self.peer = socket.create_connection(("127.0.0.1", int(number)), timeout=5)
        except (OSError, ValueError):
            self.reply("NO CARRIER")
            return
        self.data_mode = True
        self.reply("CONNECT")

    def on_command(self, text):
        text = text.strip().upper()
        if not text:
            return
        if text.startswith("ATD") and text[3:4] in ("T", "P"):
            self.dial(text[4:])
        elif text.startswith("ATH0") or text == "ATH":
            self.hang_up()
            self.reply("OK")
        elif text.startswith("AT"):
            self.reply("OK")
        else:
            self.reply("ERROR")

    def on_line(self, chunk):
        if self.data_mode:
            escape = chunk.endswith(b"+++")
            if escape:
                chunk = chunk[:-3]
            if chunk:
                self.peer.sendall(chunk)
            if escape:
                self.data_mode = False
                self.reply("OK")
            return
        if chunk == b"+++":
            self.reply("OK")
            return
        self.command += chunk
        while b"\r" in self.command:
            text, self.command = self.command.split(b"\r", 1)
            self.on_command(text.decode("ascii", "replace"))

    def on_peer(self):
        data = self.peer.recv(4096)
        if not data:
            self.hang_up()
            self.reply("NO CARRIER")
        elif self.data_mode:
            os.write(self.line, data)

    def run(self):
        while True:
            sources = [self.line] + ([self.peer] if self.peer else [])
            ready = select.select(sources, [], [])[0]
            if self.line in ready:
                self.on_line(os.read(self.line, 4096))
            if self.peer and self.peer in ready:
                self.on_peer()


def main():
    link = sys.argv[1]
    master, slave = pty.openpty()
    # The slave stays open here, so the line does not hang up between the program's opens.
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    try:
        Modem(master).run()
    finally:
        os.remove(link)


if __name__ == "__main__":
    main()
