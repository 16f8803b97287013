#!/usr/bin/env python3
"""Stand-in for the Magpie-E chip, a device this machine lacks.

Opens a pseudo-terminal in raw mode, links the path given as its argument to the terminal's
device, and answers fmMain's in-system-programming (ISP) frames as the chip would, until it is
killed. It keeps a flash of 512 KiB at 0x04000000 (erased bytes are 0xFF) and a table of 32-bit
registers, and prints one line for each frame or text line it handles. Like the chip, it takes
a moment (PAGE_PROGRAM_TIME) to program a page.

Usage: python3 stubs/isp_device.py /tmp/ttyISP
"""
import os
import pty
import signal
import sys
import time
import tty

FLASH_BASE = 0x04000000
FLASH_SIZE = 512 * 1024
PAGE_PROGRAM_TIME = 0.003  # seconds the chip takes to program a page
ACK = bytes([0xFF, 0x00, 0x00, 0x00])
CHECKSUM_ERROR = bytes([0xFF, 0x10, 0x00, 0x00])
NAMES = {0x01: "read", 0x02: "write", 0x03: "checksum", 0x05: "program", 0x06: "init/erase", 0x80: "erase all"}
WITH_DATA = (0x02, 0x05)


def checksum(data):
    return sum(data) & 0xFF


class Device:
    def __init__(self):
        self.flash = bytearray(b"\xff" * FLASH_SIZE)
        self.registers = {}
        self.line = bytearray()

    def words_at(self, addr, count):
        if addr & FLASH_BASE:
            offset = addr - FLASH_BASE
            return bytes(self.flash[offset:offset + 4 * count])
        return b"".join(self.registers.get(addr + 4 * i, 0).to_bytes(4, "little") for i in range(count))

    def answer(self, frame):
        cmd, count = frame[0], frame[2] | frame[3] << 8
        addr = int.from_bytes(frame[4:8], "little")
        print("0x%02X %s %d at 0x%08X" % (cmd, NAMES[cmd], count, addr), flush=True)
        if checksum(frame[4:-1]) != frame[-1]:
            print("  checksum error", flush=True)
            return CHECKSUM_ERROR
        data = frame[8:-1]
        if cmd == 0x01:
            words = self.words_at(addr, count)
            return bytes([0xFF, 0x00, frame[2], frame[3]]) + words + bytes([checksum(words)])
        if cmd == 0x02:
            for i in range(count):
                self.registers[addr + 4 * i] = int.from_bytes(data[4 * i:4 * i + 4], "little")
        elif cmd == 0x03:
            words = self.words_at(addr, count)
            total = sum(int.from_bytes(words[i:i + 4], "little") for i in range(0, len(words), 4)) & 0xFFFFFFFF
            value = total.to_bytes(4, "little")
            return bytes([0xFF, 0x00, 0x01, 0x00]) + value + bytes([checksum(value)])
        elif cmd == 0x05:
            offset = addr - FLASH_BASE
            self.flash[offset:offset + len(data)] = data
            time.sleep(PAGE_PROGRAM_TIME)
        elif cmd == 0x80 or (cmd == 0x06 and addr == 3):
            self.flash[:] = b"\xff" * FLASH_SIZE
        return ACK

    def text(self, line):
        print("text %r" % line.decode(), flush=True)
        return b"Ready\r\n" if line == b"reboot 0" else b""

    def feed(self, pending):
        """Handles the complete frames and lines at the start of pending; returns the replies."""
        replies = bytearray()
        while pending:
            first = pending[0]
            if first in NAMES:
                if len(pending) < 4:
                    break
                size = 9 + (4 * (pending[2] | pending[3] << 8) if first in WITH_DATA else 0)
                if len(pending) < size:
                    break
                replies += self.answer(bytes(pending[:size]))
                del pending[:size]
                continue
            if first == 0x0D:
                if self.line:
                    replies += self.text(bytes(self.line))
                self.line.clear()
            elif 0x20 <= first <= 0x7E:
                self.line.append(first)
            del pending[:1]
        return replies


def main():
    link = sys.argv[1]
    master, slave = pty.openpty()
    tty.setraw(slave)
    if os.path.lexists(link):
        os.remove(link)
    os.symlink(os.ttyname(slave), link)
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    print("ISP device stand-in on %s (%s)" % (link, os.ttyname(slave)), flush=True)
    device, pending = Device(), bytearray()
    try:
        while True:
            pending += os.read(master, 4096)
            replies = device.feed(pending)
            if replies:
                os.write(master, replies)
    finally:
        os.remove(link)


if __name__ == "__main__":
    main()
