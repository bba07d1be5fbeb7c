#!/usr/bin/env bash
# Stand-in for the Oracle server: starts a throwaway PostgreSQL 15 on 127.0.0.1:55432 with the
# schema (src/Schema.sql) and the ERP's views (stubs/erp-views.sql), runs the command it is given,
# then stops the server and removes its data. With --seed first, it also loads stubs/seed.sql.
# Usage: bash stubs/postgres.sh [--seed] COMMAND [ARGS...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=55432
bin=/usr/lib/postgresql/15/bin
files=("$here/../src/Schema.sql" "$here/erp-views.sql")
if [ "${1:-}" = "--seed" ]; then files+=("$here/seed.sql"); shift; fi

if [ ! -x "$bin/initdb" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi

data=$(mktemp -d)
as=()
if [ "$(id -u)" = 0 ]; then chown postgres "$data"; as=(runuser -u postgres --); fi
stop() { "${as[@]}" "$bin/pg_ctl" -D "$data/db" -m fast stop >/dev/null 2>&1 || true; rm -rf "$data"; }
trap stop EXIT

"${as[@]}" "$bin/initdb" -D "$data/db" -U postgres -A trust >/dev/null
"${as[@]}" "$bin/pg_ctl" -D "$data/db" -l "$data/log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $port -k $data" start >/dev/null
for f in "${files[@]}"; do
    psql -q -h 127.0.0.1 -p "$port" -U postgres -v ON_ERROR_STOP=1 -f "$f" >/dev/null
done

"$@"
