/* Stand-in for what the Windows ODBC driver manager and SQL Server give and this machine lacks:
 * FILEDSN connection strings from the W entry point, and two T-SQL forms PostgreSQL rejects.
 * Mono loads this library in place of unixODBC's libodbc.so.2 (a dllmap in the MONO_CONFIG file
 * that stubs/setup.sh writes). It links libodbc, so every function not defined here is still
 * unixODBC's own.
 * - SQLDriverConnectW: a "FileDSN=" string goes to unixODBC's ANSI SQLDriverConnect, which reads
 *   the file; any other string goes on to the real SQLDriverConnectW.
 * - SQLPrepareW, SQLExecDirectW: "SELECT TOP n ..." becomes "SELECT ... LIMIT n", and
 *   "IF EXISTS (q) UPDATE ... ELSE INSERT INTO t (cols) VALUES (vals)" becomes
 *   "WITH c AS (SELECT EXISTS (q) AS e), u AS (UPDATE ... AND (SELECT e FROM c))
 *   INSERT INTO t (cols) SELECT vals FROM c WHERE NOT e", every ? kept in its order.
 *   Other text passes unchanged. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sql.h>
#include <sqlext.h>

static void *real(const char *name)
{
    static void *odbc;
    if (!odbc)
        odbc = dlopen("libodbc.so.2", RTLD_NOW | RTLD_GLOBAL);
    return dlsym(odbc, name);
}

static int wlen(const SQLWCHAR *w, int n)
{
    if (n >= 0)
        return n;
    for (n = 0; w[n]; n++)
        ;
    return n;
}

/* The text as ASCII, or NULL when it holds any other character. */
static char *narrow(const SQLWCHAR *w, int n)
{
    char *s = malloc(n + 1);
    for (int i = 0; i < n; i++) {
        if (w[i] > 127) {
            free(s);
            return NULL;
        }
        s[i] = (char) w[i];
    }
    s[n] = 0;
    return s;
}

static SQLWCHAR *widen(const char *s)
{
    size_t n = strlen(s);
    SQLWCHAR *w = malloc((n + 1) * sizeof *w);
    for (size_t i = 0; i <= n; i++)
        w[i] = (unsigned char) s[i];
    return w;
}

static const char *skip(const char *s)
{
    while (isspace((unsigned char) *s))
        s++;
    return s;
}

/* s, when it starts with the keyword k followed by a space or a parenthesis; else NULL. */
static const char *keyword(const char *s, const char *k)
{
    size_t n = strlen(k);
    s = skip(s);
    return strncasecmp(s, k, n) == 0 && (isspace((unsigned char) s[n]) || s[n] == '(') ? s : NULL;
}

/* The first whole word k in s, or NULL. */
static const char *word(const char *s, const char *k)
{
    size_t n = strlen(k);
    for (const char *p = strcasestr(s, k); p; p = strcasestr(p + 1, k))
        if ((p == s || isspace((unsigned char) p[-1])) && (isspace((unsigned char) p[n]) || p[n] == '('))
            return p;
    return NULL;
}

/* The ')' that closes the '(' at open, or NULL. */
static const char *closing(const char *open)
{
    int depth = 0;
    for (const char *p = open; *p; p++) {
        if (*p == '(')
            depth++;
        else if (*p == ')' && --depth == 0)
            return p;
    }
    return NULL;
}

static char *copy(const char *from, const char *to)
{
    while (to > from && isspace((unsigned char) to[-1]))
        to--;
    return strndup(from, to - from);
}

static char *rewrite_top(const char *sql)
{
    const char *select = keyword(sql, "SELECT"), *top, *rest;
    char *end, *body, *out;
    if (!select || !(top = keyword(select + 6, "TOP")))
        return NULL;
    long n = strtol(top + 3, &end, 10);
    if (end == top + 3)
        return NULL;
    rest = skip(end);
    body = copy(rest, rest + strlen(rest));
    for (size_t len = strlen(body); len && body[len - 1] == ';'; )
        body[--len] = 0;
    if (asprintf(&out, "%.*s %s LIMIT %ld", (int) (select + 6 - sql), sql, body, n) < 0)
        out = NULL;
    free(body);
    return out;
}

static char *rewrite_upsert(const char *sql)
{
    const char *p = keyword(sql, "IF"), *open, *close, *update, *els, *insert, *values, *vopen, *vclose;
    if (!p || !(p = keyword(p + 2, "EXISTS")) || !(open = strchr(p, '(')) || !(close = closing(open)) ||
        !(update = keyword(close + 1, "UPDATE")) || !(els = word(update, "ELSE")) ||
        !(insert = keyword(els + 4, "INSERT")) || !(values = word(insert, "VALUES")) ||
        !(vopen = strchr(values, '(')) || !(vclose = closing(vopen)))
        return NULL;
    char *query = copy(open + 1, close), *upd = copy(update, els), *head = copy(insert, values),
         *vals = copy(vopen + 1, vclose), *out;
    if (asprintf(&out, "WITH c AS (SELECT EXISTS (%s) AS e), u AS (%s %s (SELECT e FROM c)) %s SELECT %s FROM c WHERE NOT e",
                 query, upd, word(upd, "WHERE") ? "AND" : "WHERE", head, vals) < 0)
        out = NULL;
    free(query);
    free(upd);
    free(head);
    free(vals);
    return out;
}

static SQLRETURN statement(const char *name, SQLHSTMT stmt, SQLWCHAR *text, SQLINTEGER len)
{
    SQLRETURN (*call)(SQLHSTMT, SQLWCHAR *, SQLINTEGER) = real(name);
    char *sql = narrow(text, wlen(text, len)), *sql2 = NULL;
    if (sql && !(sql2 = rewrite_top(sql)))
        sql2 = rewrite_upsert(sql);
    free(sql);
    if (!sql2)
        return call(stmt, text, len);
    SQLWCHAR *text2 = widen(sql2);
    SQLRETURN rc = call(stmt, text2, SQL_NTS);
    free(sql2);
    free(text2);
    return rc;
}

SQLRETURN SQL_API SQLPrepareW(SQLHSTMT stmt, SQLWCHAR *text, SQLINTEGER len)
{
    return statement("SQLPrepareW", stmt, text, len);
}

SQLRETURN SQL_API SQLExecDirectW(SQLHSTMT stmt, SQLWCHAR *text, SQLINTEGER len)
{
    return statement("SQLExecDirectW", stmt, text, len);
}

SQLRETURN SQL_API SQLDriverConnectW(SQLHDBC dbc, SQLHWND wnd, SQLWCHAR *in, SQLSMALLINT inLen, SQLWCHAR *out,
                                    SQLSMALLINT outMax, SQLSMALLINT *outLen, SQLUSMALLINT completion)
{
    char *s = narrow(in, wlen(in, inLen));
    if (s && strncasecmp(s, "FILEDSN=", 8) == 0) {
        char buf[1024] = "";
        SQLSMALLINT n = 0;
        SQLRETURN rc = SQLDriverConnect(dbc, wnd, (SQLCHAR *) s, SQL_NTS, (SQLCHAR *) buf, sizeof buf, &n, completion);
        free(s);
        if (out && outMax > 0) {
            int i;
            for (i = 0; buf[i] && i < outMax - 1; i++)
                out[i] = (unsigned char) buf[i];
            out[i] = 0;
        }
        if (outLen)
            *outLen = n;
        return rc;
    }
    free(s);
    SQLRETURN (*call)(SQLHDBC, SQLHWND, SQLWCHAR *, SQLSMALLINT, SQLWCHAR *, SQLSMALLINT, SQLSMALLINT *, SQLUSMALLINT) =
        real("SQLDriverConnectW");
    return call(dbc, wnd, in, inLen, out, outMax, outLen, completion);
}
