#!/usr/bin/env bash
# Installs what the build, the tests and TAF itself need on Debian (run as root; safe to run twice):
# Mono with its Windows Forms and Data libraries, unixODBC, the SQLite ODBC driver, Xvfb and gcc,
# then builds the stand-in for the "Microsoft Excel Driver (*.xls)" (excel_odbc_shim.c) and registers it.
set -e
here=$(cd "$(dirname "$0")" && pwd)
packages="mono-devel libmono-system-windows-forms4.0-cil libmono-system-data4.0-cil unixodbc unixodbc-dev libsqliteodbc xvfb xauth gcc"
if ! dpkg -s $packages >/dev/null 2>&1; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $packages >/dev/null
fi

sqlite_driver=$(dpkg -L libsqliteodbc | grep '/libsqlite3odbc\.so$' | head -n 1)
shim="$(dirname "$sqlite_driver")/libexcelodbcshim.so"
gcc -shared -fPIC -O2 -o "$shim" "$here/excel_odbc_shim.c" -DSQLITE_DRIVER="\"$sqlite_driver\"" -Wl,--no-as-needed,-rpath,"$(dirname "$sqlite_driver")" "$sqlite_driver" -ldl

cat > /tmp/excel-odbc-driver.ini <<INI
[Microsoft Excel Driver (*.xls)]
Description=Stand-in for the Excel ODBC driver: SQLite files named *.xls
Driver=$shim
INI
odbcinst -u -d -n "Microsoft Excel Driver (*.xls)" >/dev/null 2>&1 || true
odbcinst -i -d -f /tmp/excel-odbc-driver.ini >/dev/null
rm -f /tmp/excel-odbc-driver.ini
