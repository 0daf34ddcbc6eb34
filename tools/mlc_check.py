#!/usr/bin/env python3
"""Recompute the check value (line 3) of a TalviMex language file and check its sections.

Usage: python3 tools/mlc_check.py [path]   (default: TalviMexManager/config/lang_ENG.mlc)

GlobalParams.ParseLanguage accepts a file only if, with V = line 3, d = digit V[10] and
n = V + d * 10^8:  long(n.ToString() without its first 3 chars) / 10 + fileSizeInBytes == 6543210.
n.ToString()[1] == '7' selects namingWorld, any other digit namingEuro.  This script keeps the
first three digits of n (and so the naming digit; '7' = world if line 3 is not valid yet) and the
last digit, writes a new line 3 for the file's exact byte size (iterating until the size is
stable), rewrites the file, and then prints each section's declared count ($$N) against the
entries that ParseLanguage would read.  Exit code 1 if a count differs or the check cannot pass.
"""
import sys

import os
DEFAULT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "TalviMexManager/config/lang_ENG.mlc")
TARGET = 6543210
NAMES = ["StringsGUI", "StringsFunctionsDescription", "StringsErrors",
         "StringsMathBookContent", "StringsToolTip"]


def check_value(line3, size):
    """The C# check, or None if line 3 does not parse as ParseLanguage reads it."""
    try:
        v = int(line3.strip(" "))
        d = int(line3[10])
    except (ValueError, IndexError):
        return None
    n = v + d * 10 ** 8
    s = str(n)
    try:
        rest = int(s[3:])
    except ValueError:
        return None
    # C# long division truncates toward zero
    q = abs(rest) // 10 * (1 if rest >= 0 else -1)
    return (q + size == TARGET), s


def make_line3(prefix, last, size):
    """Line 3 whose n is prefix (3 digits) + 8 digits encoding TARGET - size, ending in `last`."""
    t = TARGET - size
    if t < 0 or t * 10 + last >= 10 ** 8:
        raise SystemExit("file size %d cannot pass the check" % size)
    n = int(prefix + str(t * 10 + last).zfill(8))
    v = n - last * 10 ** 8          # then V[10] == last digit of V == last
    line = str(v)
    assert len(line) == 11 and line[10] == str(last)
    return line


def main():
    path = sys.argv[1] if len(sys.argv) > 1 else DEFAULT
    data = open(path, "rb").read()
    nl = b"\r\n" if b"\r\n" in data else b"\n"
    lines = data.split(nl)
    if len(lines) < 4:
        raise SystemExit("too few lines in " + path)

    old = lines[2].decode("utf-8")
    res = check_value(old, len(data))
    prefix, last = "271", 5           # '7' at index 1: namingWorld
    if res is not None and len(res[1]) >= 4 and res[1][0] != "-":
        prefix, last = res[1][:3], int(res[1][-1])
    if not prefix[0].isdigit() or prefix[0] == "0":
        prefix = "271"

    # Line 3's own length changes the file size: iterate to a fixed point.
    for _ in range(10):
        line3 = make_line3(prefix, last, len(data))
        lines[2] = line3.encode("ascii")
        new = nl.join(lines)
        if len(new) == len(data) and check_value(line3, len(new))[0]:
            data = new
            break
        data = new
    else:
        raise SystemExit("no fixed point for line 3")
    ok, n = check_value(line3, len(data))
    if not ok:
        raise SystemExit("internal: check still fails")
    open(path, "wb").write(data)
    print("%s: %d bytes, line 3 = %s (%s naming)" % (path, len(data), line3,
          "world" if n[1] == "7" else "euro"))

    # Section counts, read the way ParseLanguage reads them.
    text = data.decode("utf-8-sig")
    body = text.replace("\r\n", "\n").split("\n")[3:]
    cur, declared, actual = -1, [], []
    for ln in body:
        if ln.startswith("$$"):
            cur += 1
            if cur < 5:
                declared.append(int(ln[2:]))
                actual.append(0)
            continue
        if ln == "":
            continue
        if 0 <= cur < 5:
            actual[cur] += 1
        elif cur >= 5:
            break
    bad = False
    for i, name in enumerate(NAMES):
        if i >= len(declared):
            print("%-28s missing" % name)
            bad = True
            continue
        flag = "" if declared[i] == actual[i] else "  MISMATCH"
        print("%-28s declared %4d  entries %4d%s" % (name, declared[i], actual[i], flag))
        bad |= declared[i] != actual[i]
    if cur < 5:
        print("note: no sixth '$$' terminator")
    sys.exit(1 if bad else 0)


if __name__ == "__main__":
    main()
