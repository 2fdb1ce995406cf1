/*
 * Stand-in for the ODBC driver "Microsoft Excel Driver (*.xls)", which cannot be had on Linux.
 * A workbook is an SQLite file named *.xls whose tables are the sheets (TestSuite$, TestScenario$, ...).
 * This shim exports SQLDriverConnect, turns the Excel driver's "DBQ=<file>" into the SQLite driver's
 * "Database=<file>" and hands on to Debian's SQLite ODBC driver (libsqliteodbc); it is linked against
 * that driver, so every other ODBC entry point resolves to it. install.sh builds and registers it.
 */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <sql.h>
#include <sqlext.h>

typedef SQLRETURN (*DriverConnect)(SQLHDBC, SQLHWND, SQLCHAR *, SQLSMALLINT, SQLCHAR *, SQLSMALLINT, SQLSMALLINT *, SQLUSMALLINT);

SQLRETURN SQLDriverConnect(SQLHDBC connection, SQLHWND window, SQLCHAR *in, SQLSMALLINT inLength,
	SQLCHAR *out, SQLSMALLINT outMax, SQLSMALLINT *outLength, SQLUSMALLINT completion)
{
	DriverConnect sqliteConnect = (DriverConnect)dlsym(dlopen(SQLITE_DRIVER, RTLD_LAZY), "SQLDriverConnect");
	size_t length = inLength == SQL_NTS ? strlen((char *)in) : (size_t)inLength;
	char *converted = calloc(length + sizeof("Database="), 1);
	char *dbq;
	SQLRETURN result;

	memcpy(converted, in, length);
	dbq = strstr(converted, "DBQ=");
	if (dbq != NULL)
	{
		memmove(dbq + strlen("Database="), dbq + strlen("DBQ="), strlen(dbq + strlen("DBQ=")) + 1);
		memcpy(dbq, "Database=", strlen("Database="));
	}
	result = sqliteConnect(connection, window, (SQLCHAR *)converted, SQL_NTS, out, outMax, outLength, completion);
	free(converted);
	return result;
}
