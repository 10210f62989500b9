#!/usr/bin/env python3
"""Writes a Win32 .res file holding one resource of type 101 (id 101, the id Mono looks up) made of blank bytes (spaces).
Usage: blankres.py OUT SIZE"""
import struct, sys

def entry(data, rtype, rname, flags):
    header = struct.pack('<II', len(data), 32) + struct.pack('<HHHH', 0xFFFF, rtype, 0xFFFF, rname)
    header += struct.pack('<IHHII', 0, flags, 0, 0, 0)
    return header + data + b'\0' * (-len(data) % 4)

out, size = sys.argv[1], int(sys.argv[2])
with open(out, 'wb') as f:
    f.write(entry(b'', 0, 0, 0) + entry(b" " * size, 101, 101, 0x30))
