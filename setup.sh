#!/usr/bin/env bash
# Installs and starts what DbBackupS3 needs on this machine: Mono, PostgreSQL with the sample
# data source DbBackupS3Sample reached through ODBC, and the S3 replacement (stubs/s3).
# Run as root; safe to run again.
set -euo pipefail
cd "$(dirname "$0")"

export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete libgdiplus xvfb xauth fonts-ipafont-gothic \
  unixodbc odbc-postgresql postgresql > /dev/null

# PostgreSQL and the sample database
service postgresql start
su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'dbbackup') THEN
    CREATE ROLE dbbackup LOGIN PASSWORD 'dbbackup';
  END IF;
END $$;
SQL
if [ -z "$(su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'dbbackup_sample'\"")" ]; then
  su postgres -c "createdb -E UTF8 -T template0 -O dbbackup dbbackup_sample"
fi
PGPASSWORD=dbbackup PGOPTIONS="-c client_min_messages=warning" psql -h 127.0.0.1 -U dbbackup -d dbbackup_sample -v ON_ERROR_STOP=1 -q <<'SQL'
CREATE TABLE IF NOT EXISTS customer (id integer PRIMARY KEY, name text, note text);
INSERT INTO customer VALUES
  (1, '山田 太郎', 'tab	inside'),
  (2, 'Say "hello"', NULL),
  (3, 'plain', 'text')
ON CONFLICT DO NOTHING;
CREATE TABLE IF NOT EXISTS product (code varchar(10) PRIMARY KEY, title text, price integer);
INSERT INTO product VALUES
  ('A01', 'りんご', 120),
  ('B02', NULL, 300)
ON CONFLICT DO NOTHING;
SQL

# The ODBC data source
if ! grep -q '^\[DbBackupS3Sample\]' /etc/odbc.ini 2>/dev/null; then
  cat >> /etc/odbc.ini <<'INI'
[DbBackupS3Sample]
Driver=PostgreSQL Unicode
Servername=127.0.0.1
Port=5432
Database=dbbackup_sample
INI
fi

# The S3 replacement: s3rver on 127.0.0.1:4568 with the bucket dbbackup
(cd stubs/s3 && npm ci --silent)
answers() { (exec 3<>/dev/tcp/127.0.0.1/4568) 2>/dev/null; }
if ! answers; then
  mkdir -p stubs/s3/data
  setsid nohup stubs/s3/node_modules/.bin/s3rver -d stubs/s3/data -a 127.0.0.1 -p 4568 \
    --configure-bucket dbbackup > stubs/s3/s3rver.log 2>&1 < /dev/null &
  for i in $(seq 30); do answers && break; sleep 1; done
  answers
fi
echo "setup: done"
