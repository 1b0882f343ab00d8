#!/usr/bin/env python3
# Builds the update server's zips from the text files beside this script, into argv[1] (default: here).
# lua/X.lua -> lua/X.zip holding X.lua; bundle/B/ -> bundle/B.zip holding the bundle B (a zip of B's files).
import io, os, sys, zipfile

here = os.path.dirname(os.path.abspath(__file__))
out = sys.argv[1] if len(sys.argv) > 1 else here


def zipped(entries):
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w', zipfile.ZIP_DEFLATED) as z:
        for name, data in entries.items():
            z.writestr(name, data)
    return buf.getvalue()


def read(path):
    with open(path, 'rb') as f:
        return f.read()


def write(rel, data):
    path = os.path.join(out, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data)


def walk(src, ext=''):
    return [os.path.relpath(os.path.join(r, f), src) for r, _, fs in os.walk(src) for f in fs if f.endswith(ext)]


lua = os.path.join(here, 'lua')
for rel in walk(lua, '.lua'):
    write(os.path.join('lua', rel[:-4] + '.zip'), zipped({rel: read(os.path.join(lua, rel))}))

for b in os.listdir(os.path.join(here, 'bundle')):
    src = os.path.join(here, 'bundle', b)
    if os.path.isdir(src):
        write(os.path.join('bundle', b + '.zip'), zipped({b: zipped({rel: read(os.path.join(src, rel)) for rel in walk(src)})}))
