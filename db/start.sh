#!/usr/bin/env bash
# Starts the project's PostgreSQL server on localhost:5433 (a Debian cluster named "program"),
# sets the postgres password that the game's connection strings carry, creates the databases
# "sampleDB" and "CourseDB" when they are missing, and puts the admin account into account1.
# The admin password comes from ADMIN_PASSWORD (default: adminpass). Safe to run again.
set -euo pipefail
PORT=5433
CLUSTER=program
ADMIN_PASSWORD="${ADMIN_PASSWORD:-adminpass}"
VERSION=$(ls /usr/lib/postgresql | sort -n | tail -1)

if ! pg_lsclusters -h | awk '{print $2}' | grep -qx "$CLUSTER"; then
  pg_createcluster "$VERSION" "$CLUSTER" -p "$PORT" -- --auth-local=peer --auth-host=scram-sha-256 >/dev/null
fi
pg_lsclusters -h | awk -v c="$CLUSTER" '$2 == c {print $4}' | grep -q online || pg_ctlcluster "$VERSION" "$CLUSTER" start

psql_as_postgres() { runuser -u postgres -- psql -p "$PORT" -v ON_ERROR_STOP=1 -q "$@"; }
psql_as_postgres -c "ALTER USER postgres PASSWORD 'YOUR_DB_PASSWORD';"
for db in sampleDB CourseDB; do
  psql_as_postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'" | grep -q 1 || psql_as_postgres -c "CREATE DATABASE \"$db\";"
done
psql_as_postgres -d sampleDB -v pw="$ADMIN_PASSWORD" <<'SQL'
SET client_min_messages = warning;
CREATE TABLE IF NOT EXISTS account1 (id serial PRIMARY KEY, username JSON NOT NULL);
INSERT INTO account1 (username)
SELECT json_build_object('userName', 'admin', 'password', :'pw', 'lastOnline', '', 'numberOfCompleted', 0, 'items', json_build_array(), 'itemArray', '')
WHERE NOT EXISTS (SELECT 1 FROM account1 WHERE username ->> 'userName' = 'admin');
SQL
echo "PostgreSQL is up on localhost:$PORT"
