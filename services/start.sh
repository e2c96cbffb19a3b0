#!/bin/bash
# Starts the services the game talks to: MariaDB (db.example) and two FTP servers
# (levels.example, friends.example) on this machine. Idempotent; run as root.
set -e
cd "$(dirname "$0")"
SERVICES="$(pwd)"
LEVELS_DIR=/var/tmp/levels-ftp

if ! dpkg -s mariadb-server python3-pyftpdlib python3-openssl openssl ca-certificates > /dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y mariadb-server python3-pyftpdlib python3-openssl openssl ca-certificates
fi

grep -q ' db.example levels.example' /etc/hosts || echo '127.0.0.1 db.example levels.example' >> /etc/hosts
grep -q ' friends.example' /etc/hosts || echo '127.0.0.2 friends.example' >> /etc/hosts

listening()
{
    (exec 3<> "/dev/tcp/$1/$2") 2> /dev/null
}

listening 127.0.0.1 3306 || service mariadb start
mariadb < schema.sql

mkdir -p "$LEVELS_DIR"
# The levels server speaks FTPS: its certificate for levels.example is made once and trusted by this machine.
if [ ! -f /usr/local/share/ca-certificates/levels-example.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=levels.example \
        -addext subjectAltName=DNS:levels.example -keyout /var/tmp/levels-ftp.key \
        -out /usr/local/share/ca-certificates/levels-example.crt 2> /dev/null
    update-ca-certificates > /dev/null 2>&1
fi
if ! listening 127.0.0.1 21; then
    nohup setsid /usr/bin/python3 "$SERVICES/ftps.py" 127.0.0.1 FTP_USER FTP_PASSWORD "$LEVELS_DIR" \
        /usr/local/share/ca-certificates/levels-example.crt /var/tmp/levels-ftp.key > /var/tmp/levels-ftp.log 2>&1 < /dev/null &
fi
if ! listening 127.0.0.2 21; then
    nohup setsid /usr/bin/python3 -m pyftpdlib -i 127.0.0.2 -p 21 -d "$SERVICES/friends" \
        -u '<FTP_USER>' -P '<FTP_PASSWORD>' > /var/tmp/friends-ftp.log 2>&1 < /dev/null &
fi

for address in 127.0.0.1:3306 127.0.0.1:21 127.0.0.2:21; do
    for i in $(seq 60); do
        listening "${address%:*}" "${address#*:}" && break
        sleep 0.5
    done
    listening "${address%:*}" "${address#*:}" || { echo "services/start.sh: nothing listens on $address" >&2; exit 1; }
done
echo "services ready: db.example, levels.example, friends.example"
