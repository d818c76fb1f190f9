/*
 * Stand-in for the loader's native library Sload52.dll, built with gcc into libSload52.so, the
 * file Mono loads for "Sload52.dll". It holds only the functions SloadWrapper imports: going
 * online to the simulated controller of the stand-in Sload52.exe (the folder that Sload52.ini
 * beside this library names) and asking whether a CPU is online to it.
 *
 * pszCpuPath is the CPU's .5hw file, or its folder holding one; the connection is the [GoOnline]
 * section of that file (Channel, Station): without a Channel the controller can't be reached.
 * The controller keeps the path of the CPU online to it in its file "Online", so that every
 * process sees the same state. The flags and the window change nothing.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

/* tagPCDOPENDATA and tagPCDINTERNALDATA as the callers marshal them (bool: a 4-byte BOOL). */
typedef struct { char szChannel[64]; int nStation; int bPortOpen; int bConnected; } PCDOPENDATA;
typedef struct { unsigned int dwReserved; } PCDINTERNALDATA;

enum { PCD_OK, PCD_NOCHANNEL, PCD_NOCPU };

static unsigned int lastConnection = 0;

/* The value of key in [section] of an INI file, "" when absent. */
static void readSetting(const char *file, const char *section, const char *key, char *value, size_t size)
{
	char line[1024];
	int inSection = 0;
	FILE *f = fopen(file, "r");

	value[0] = 0;
	if (!f)
		return;
	while (fgets(line, sizeof(line), f))
	{
		char *s = line, *eq;
		line[strcspn(line, ";\r\n")] = 0;
		while (isspace((unsigned char)*s))
			s++;
		if (*s == '[')
		{
			inSection = strncasecmp(s + 1, section, strlen(section)) == 0 && s[1 + strlen(section)] == ']';
			continue;
		}
		if (!inSection || !(eq = strchr(s, '=')) || (size_t)(eq - s) != strlen(key) || strncasecmp(s, key, eq - s) != 0)
			continue;
		snprintf(value, size, "%s", eq + 1);
		break;
	}
	fclose(f);
}

/* The path of a file of the simulated controller (its folder is made when missing). */
static void controllerFile(const char *name, char *path, size_t size)
{
	Dl_info info;
	char dir[2048] = ".", ini[4096], folder[2048];

	if (dladdr((void *)controllerFile, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
		snprintf(dir, sizeof(dir), "%.*s", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);
	snprintf(ini, sizeof(ini), "%s/Sload52.ini", dir);
	readSetting(ini, "Controller", "Folder", folder, sizeof(folder));
	snprintf(path, size, folder[0] == '/' ? "%.0s%s" : "%s/%s", dir, folder);
	mkdir(path, 0777);
	snprintf(path + strlen(path), size - strlen(path), "/%s", name);
}

/* The CPU's .5hw file: the path itself, else the first .5hw in that folder (\ read as /). */
static int cpuFile(const char *pszCpuPath, char *path, size_t size)
{
	DIR *d;
	struct dirent *e;
	size_t len;

	snprintf(path, size, "%s", pszCpuPath ? pszCpuPath : "");
	for (char *s = path; *s; s++)
		if (*s == '\\')
			*s = '/';
	len = strlen(path);
	if (len > 4 && strcasecmp(path + len - 4, ".5hw") == 0)
		return 1;
	if (!(d = opendir(path)))
		return 0;
	while ((e = readdir(d)))
	{
		size_t n = strlen(e->d_name);
		if (n > 4 && strcasecmp(e->d_name + n - 4, ".5hw") == 0)
		{
			snprintf(path + len, size - len, "/%s", e->d_name);
			closedir(d);
			return 1;
		}
	}
	closedir(d);
	return 0;
}

/* The CPU path online to the controller, "" when none. */
static void onlineCpu(char *cpu, size_t size)
{
	char path[4096];
	FILE *f;

	cpu[0] = 0;
	controllerFile("Online", path, sizeof(path));
	if ((f = fopen(path, "r")))
	{
		if (fgets(cpu, size, f))
			cpu[strcspn(cpu, "\n")] = 0;
		fclose(f);
	}
}

int PcdIsOnline(const char *pszCpuPath)
{
	char cpu[4096];

	onlineCpu(cpu, sizeof(cpu));
	return pszCpuPath && cpu[0] && strcmp(cpu, pszCpuPath) == 0;
}

void PcdGoOnlineReset(void)
{
	char path[4096];

	controllerFile("Online", path, sizeof(path));
	remove(path);
}

int PcdGoOnline(unsigned int *lpConn, const char *pszCpuPath, void *hMainWnd, unsigned int dwFlags, PCDOPENDATA *pOpendata, PCDINTERNALDATA *pInternalData)
{
	char hw[4096], station[32], path[4096];
	FILE *f;

	if (!cpuFile(pszCpuPath, hw, sizeof(hw)))
		return PCD_NOCPU;
	readSetting(hw, "GoOnline", "Channel", pOpendata->szChannel, sizeof(pOpendata->szChannel));
	if (!pOpendata->szChannel[0])
		return PCD_NOCHANNEL;
	readSetting(hw, "GoOnline", "Station", station, sizeof(station));
	pOpendata->nStation = atoi(station);
	pOpendata->bPortOpen = pOpendata->bConnected = 1;
	controllerFile("Online", path, sizeof(path));
	if ((f = fopen(path, "w")))
	{
		fprintf(f, "%s\n", pszCpuPath);
		fclose(f);
	}
	*lpConn = ++lastConnection;
	return PCD_OK;
}

void PcdGoOffline(unsigned int *lpConn, const char *pszCpuPath, void *hMainWnd, unsigned int dwFlags)
{
	if (PcdIsOnline(pszCpuPath))
		PcdGoOnlineReset();
	*lpConn = 0;
}
