#!/bin/bash
# Sets up this machine's stand-ins for what Localizacion needs and Debian lacks, then, as asked:
#   stubs/setup.sh start <empresa> <origen>   loads the demo rows unless company E1 has some, builds,
#                                             and starts Localizacion.exe under Mono (and Xvfb
#                                             when no DISPLAY is set)
#   stubs/setup.sh test                       builds and runs the tests under Mono and Xvfb
# Stand-ins: PostgreSQL + psqlODBC + unixODBC for SQL Server, stubs/odbcshim.c for the Windows
# driver manager's FILEDSN and two T-SQL forms, PowerShell 7 as powershell.exe. Run twice, it
# does no harm.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
out=$root/stubs/bin

missing=()
for p in mono-complete xvfb xauth postgresql odbc-postgresql unixodbc unixodbc-dev gcc; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${missing[@]}"
fi

# The company database: role, database siga, tables.
service postgresql start >/dev/null
for i in $(seq 30); do su postgres -c "pg_isready -q" && break; sleep 1; done
psql_admin() { su postgres -c "psql -qtAX -c \"$1\""; }
[ "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname = 'localizacion'")" = 1 ] ||
    psql_admin "CREATE ROLE localizacion LOGIN PASSWORD 'localizacion'"
[ "$(psql_admin "SELECT 1 FROM pg_database WHERE datname = 'siga'")" = 1 ] ||
    psql_admin "CREATE DATABASE siga OWNER localizacion"
export PGPASSWORD=localizacion
db() { psql -qtAX -v ON_ERROR_STOP=1 -h 127.0.0.1 -U localizacion -d siga "$@"; }
db -f "$root/stubs/schema.sql"

# The ODBC shim, and Mono pointed at it.
mkdir -p "$out/path"
gcc -shared -fPIC -O2 -o "$out/odbcshim.so" "$root/stubs/odbcshim.c" -lodbc -ldl
sed "s|</configuration>|<dllmap dll=\"libodbc.so.2\" target=\"$out/odbcshim.so\"/></configuration>|" /etc/mono/config > "$out/mono.config"
export MONO_CONFIG=$out/mono.config

# powershell.exe: PowerShell 7, NuGet's global tool.
[ -x "$out/pwsh/pwsh" ] || dotnet tool install --tool-path "$out/pwsh" PowerShell --version 7.6.10
ln -sf "$out/pwsh/pwsh" "$out/path/powershell.exe"
export PATH=$out/path:$PATH

case "$1" in
start)
    shift
    [ "$(db -c "SELECT count(*) FROM PERSONAL WHERE PersEmp = 'E1'")" != 0 ] || db -f "$root/stubs/demo.sql"
    dotnet build -v q -nologo "$root/src/Localizzacion"
    exe=$root/src/Localizzacion/bin/Debug/net48/Localizacion.exe
    if [ -n "$DISPLAY" ]; then exec mono "$exe" "$@"; fi
    exec xvfb-run -a -s "-screen 0 1400x900x24" mono "$exe" "$@"
    ;;
test)
    dotnet build -v q -nologo "$root/tests"
    runner=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
    xvfb-run -a -s "-screen 0 1400x900x24" timeout 900 mono "$runner" "$root/tests/bin/Debug/net48/Localizacion.Tests.dll" -parallel none
    ;;
esac
