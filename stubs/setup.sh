#!/usr/bin/env bash
# Prepares the stand-in servers (run as root, idempotent): maps stubs/hosts.txt to 127.0.0.1 in /etc/hosts,
# makes a local CA and one server certificate for those names (stubs/.certs/), trusts the CA (system and Mono),
# builds and signs the update stand-in's installer, and builds stubs/StubServers.
set -euo pipefail
cd "$(dirname "$0")"
names=$(grep -v '^\s*#' hosts.txt | awk 'NF {print $1}')

# /etc/hosts may be a bind mount, so it is rewritten in place rather than replaced.
hosts=$(grep -v '# stubs$' /etc/hosts || true)
{ printf '%s\n' "$hosts"; for n in $names; do printf '127.0.0.1 %s # stubs\n' "$n"; done; } > /etc/hosts

mkdir -p .certs && cd .certs
if [ ! -f ca.key ] || [ ! -f ca.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 3650 -subj "/CN=Stub Servers Local CA $(openssl rand -hex 4)" \
        -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
    rm -f server.crt codesign.crt
fi
san="DNS:localhost,IP:127.0.0.1$(for n in $names; do printf ',DNS:%s' "$n"; done)"
if [ ! -f server.crt ] || [ "$(cat san.txt 2>/dev/null)" != "$san" ]; then
    openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=Stub Servers" 2>/dev/null
    printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\nsubjectAltName=%s\n' "$san" > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out server.crt -days 825 -sha256 -extfile server.ext 2>/dev/null
    printf '%s' "$san" > san.txt
fi
# The code-signing certificate of the update stand-in's installer.
if [ ! -f codesign.crt ]; then
    openssl req -newkey rsa:2048 -nodes -keyout codesign.key -out codesign.csr -subj "/CN=Stub Servers Code Signing" 2>/dev/null
    printf 'basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature\nextendedKeyUsage=codeSigning\n' > codesign.ext
    openssl x509 -req -in codesign.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out codesign.crt -days 825 -sha256 -extfile codesign.ext 2>/dev/null
fi
cd ..

# One file per CA (named by its fingerprint), so that setting up another clone never takes away this one's trust.
fp=$(openssl x509 -noout -fingerprint -sha1 -in .certs/ca.crt | cut -d= -f2 | tr -d ':')
cp .certs/ca.crt "/usr/local/share/ca-certificates/stub-servers-$fp.crt"
update-ca-certificates >/dev/null 2>&1
cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null

# The update stand-in's installer (data/updates/Setup-5.2.300.exe): the setup stand-in (Msi/setup.cs) carrying its package
# (Setup-5.2.300.msi), signed with the code-signing certificate.
mcs -nologo -out:.certs/setup.exe -resource:data/updates/Setup-5.2.300.msi,package.msi Msi/setup.cs
rm -f data/updates/Setup-5.2.300.exe
osslsigncode sign -certs .certs/codesign.crt -key .certs/codesign.key -in .certs/setup.exe -out data/updates/Setup-5.2.300.exe >/dev/null

dotnet build StubServers/StubServers.csproj -c Release -nologo -v q
