#!/usr/bin/env bash
# Starts the real XMPP server of Device.XmppSimple (Debian's prosody) on 127.0.0.1:5222 for the domain xmpp.example,
# users alice/bob/carol (password <name>-pw) in one shared roster group (data/xmpp-groups.txt). Safe to run again.
set -euo pipefail
run="$(cd "$(dirname "$0")" && pwd)/.run/xmpp"
cfg="$run/prosody.cfg.lua"
if [ -f "$run/prosody.pid" ] && kill -0 "$(cat "$run/prosody.pid")" 2>/dev/null; then exit 0; fi
# Debian's own instance (started by the package on some machines) would hold port 5222.
[ -f /run/prosody/prosody.pid ] && kill -0 "$(cat /run/prosody/prosody.pid)" 2>/dev/null && prosodyctl stop >/dev/null
mkdir -p "$run/data" "$run/certs"
cp "$(dirname "$0")/data/xmpp-groups.txt" "$run/groups.txt"
cat > "$cfg" <<CFG
pidfile = "$run/prosody.pid"
data_path = "$run/data"
log = { info = "$run/prosody.log" }
interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
modules_enabled = { "roster", "saslauth", "disco", "ping", "vcard", "groups", "posix" }
modules_disabled = { "s2s" }
groups_file = "$run/groups.txt"
authentication = "internal_hashed"
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
VirtualHost "xmpp.example"
CFG
chown -R prosody:prosody "$run"
for u in alice bob carol; do prosodyctl --config "$cfg" register "$u" xmpp.example "$u-pw" >/dev/null; done
prosodyctl --config "$cfg" start >/dev/null
for _ in $(seq 1 50); do (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null && break; sleep 0.2; done
