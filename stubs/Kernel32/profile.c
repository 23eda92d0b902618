/* Stands in for kernel32.dll GetPrivateProfileString, as RsyncModule's IniFileReader calls it (reached through
 * Mono's dllmap in dllmap.config). Reads the ini file for the key of the section (names match without case),
 * copies its value, or the default, into the buffer, and returns its length. Backslashes in the file name are
 * read as slashes.
 * Built by Replication/Replication.csproj: gcc -shared -fPIC -o bin/libprofile.so profile.c */
#include <stdio.h>
#include <string.h>
#include <strings.h>

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def, char *buf, unsigned int size, const char *file)
{
	char path[4096], line[4096], *p, *e;
	int in = 0;
	FILE *f;
	snprintf(path, sizeof path, "%s", file);
	for (p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	snprintf(buf, size, "%s", def ? def : "");
	if ((f = fopen(path, "r")) == NULL)
		return strlen(buf);
	while (fgets(line, sizeof line, f) != NULL) {
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '[') {
			e = strchr(line, ']');
			in = e != NULL && (*e = 0, strcasecmp(line + 1, app) == 0);
		} else if (in && (e = strchr(line, '=')) != NULL) {
			for (p = e; p > line && (p[-1] == ' ' || p[-1] == '\t'); p--)
				;
			*p = 0;
			if (strcasecmp(line, key) == 0) {
				for (e++; *e == ' ' || *e == '\t'; e++)
					;
				snprintf(buf, size, "%s", e);
				break;
			}
		}
	}
	fclose(f);
	return strlen(buf);
}
