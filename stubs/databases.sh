#!/usr/bin/env bash
# Starts the real servers of the database and directory add-ins (CrmAddin.Generic.GenericDB, CrmAddin.Ldap, CrmAddin.Merlin) on loopback:
# MariaDB and PostgreSQL with a user "talradex" (database "talradex" / "phone"), slapd with the suffix
# dc=talradex,dc=test (admin cn=admin,dc=talradex,dc=test). The tests make their own tables and entries. Safe to run again.
set -euo pipefail
pw=talradex-pw

# MariaDB (Debian's config binds to 127.0.0.1).
if ! mysqladmin ping >/dev/null 2>&1; then
    /etc/init.d/mariadb start >/dev/null
fi
mysql -e "CREATE DATABASE IF NOT EXISTS talradex; CREATE USER IF NOT EXISTS 'talradex'@'localhost' IDENTIFIED BY '$pw';
    CREATE USER IF NOT EXISTS 'talradex'@'127.0.0.1' IDENTIFIED BY '$pw';
    GRANT ALL ON talradex.* TO 'talradex'@'localhost'; GRANT ALL ON talradex.* TO 'talradex'@'127.0.0.1';"

# PostgreSQL (Debian's cluster listens on localhost only).
ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_ctlcluster "$ver" main status >/dev/null 2>&1 || pg_ctlcluster "$ver" main start
for _ in $(seq 1 50); do pg_isready -q -h 127.0.0.1 && break; sleep 0.2; done
cd /tmp
su postgres -c "psql -qtA -c \"SELECT 1 FROM pg_roles WHERE rolname='talradex'\"" | grep -q 1 ||
    su postgres -c "psql -q -c \"CREATE ROLE talradex LOGIN PASSWORD '$pw'\""
su postgres -c "psql -qtA -c \"SELECT 1 FROM pg_database WHERE datname='phone'\"" | grep -q 1 ||
    su postgres -c "createdb -O talradex phone"
cd - >/dev/null

# slapd: configured once for dc=talradex,dc=test, then served on ldap://127.0.0.1 only.
sed -i 's#^SLAPD_SERVICES=.*#SLAPD_SERVICES="ldap://127.0.0.1:389/"#' /etc/default/slapd
if ! ldapsearch -x -LLL -H ldap://127.0.0.1 -b dc=talradex,dc=test -s base dn >/dev/null 2>&1; then
    if ! slapcat -b dc=talradex,dc=test 2>/dev/null | grep -q "^dn: dc=talradex,dc=test"; then
        debconf-set-selections <<EOF
slapd slapd/no_configuration boolean false
slapd slapd/domain string talradex.test
slapd shared/organization string TalraDex
slapd slapd/password1 password $pw
slapd slapd/password2 password $pw
slapd slapd/purge_database boolean true
slapd slapd/move_old_database boolean true
EOF
        DEBIAN_FRONTEND=noninteractive dpkg-reconfigure -f noninteractive slapd >/dev/null 2>&1
    fi
    ldapsearch -x -LLL -H ldap://127.0.0.1 -b dc=talradex,dc=test -s base dn >/dev/null 2>&1 || /etc/init.d/slapd restart >/dev/null
    for _ in $(seq 1 50); do ldapsearch -x -LLL -H ldap://127.0.0.1 -b dc=talradex,dc=test -s base dn >/dev/null 2>&1 && break; sleep 0.2; done
fi
