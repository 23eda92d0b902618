/* Stands in for advapi32.dll LogonUser and kernel32.dll CloseHandle, as BMailLib's LogonUserUtils calls them
 * (reached through Mono's dllmap in BMailLib.dll.config). LogonUser checks the user name and password against
 * this machine's shadow file (/etc/shadow, or the file LOGONUSER_SHADOW names) with crypt(3); the domain,
 * logon type and provider are not used. The token is the user's line number in the file, plus one.
 * Build: gcc -shared -fPIC -o bin/liblogonuser.so logonuser.c -lcrypt */
#include <crypt.h>
#include <shadow.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int LogonUser(const char *user, const char *domain, const char *password, int type, int provider, intptr_t *token)
{
	const char *path = getenv("LOGONUSER_SHADOW");
	FILE *f = fopen(path ? path : "/etc/shadow", "r");
	struct spwd *sp;
	intptr_t line = 0;
	*token = 0;
	if (f == NULL)
		return 0;
	while ((sp = fgetspent(f)) != NULL) {
		line++;
		if (strcmp(sp->sp_namp, user) == 0) {
			const char *hash = crypt(password, sp->sp_pwdp);
			if (hash != NULL && strcmp(hash, sp->sp_pwdp) == 0)
				*token = line;
			break;
		}
	}
	fclose(f);
	return *token != 0;
}

int CloseHandle(intptr_t handle)
{
	return handle != 0;
}
