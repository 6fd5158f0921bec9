# Writes branding/<name>.json as <out>/<name>.resources in OptimizedResourceBranding's format (gzip of
# BinaryWriter records: string key, bool isString, string value | int32 length + bytes); "*Image" (or "*Image2") values name a file.
import gzip, json, os, re, shutil, struct, sys

src, out = sys.argv[1], sys.argv[2]

def text(s):
    b, n, pre = s.encode('utf-8'), len(s.encode('utf-8')), b''
    while n >= 0x80:
        pre += bytes([n & 0x7f | 0x80])
        n >>= 7
    return pre + bytes([n]) + b

for name in sorted(os.listdir(src)):
    if name.endswith('.json'):
        body = b''
        for key, value in json.load(open(os.path.join(src, name), encoding='utf-8')).items():
            if re.search(r'Image\d*$', key):
                data = open(os.path.join(src, value), 'rb').read()
                body += text(key) + b'\x00' + struct.pack('<i', len(data)) + data
            else:
                body += text(key) + b'\x01' + text(value)
        with open(os.path.join(out, name[:-5] + '.resources'), 'wb') as f:
            f.write(gzip.compress(body, mtime=0))
shutil.copy(os.path.join(src, 'application.info'), out)
