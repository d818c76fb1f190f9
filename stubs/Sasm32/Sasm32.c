/*
 * Stand-in for the assembler's native library Sasm32.dll, built with gcc into libSasm32.so,
 * the file Mono loads for "Sasm32.dll". It holds only the functions the code calls:
 * the symbol name checks, the IEEE float text and the data list of a built program's symbols.
 *
 * A symbol name (rules of Utils.IsValidSymbol) starts with a letter or '_' (a user symbol not
 * with '_'), then holds letters, digits, '_' and single dots (a group path, only where groups
 * are accepted) with no dot at the end and a letter after the last one; it has at most 80
 * characters. It must not be a reserved word of the assembler (ResWordTable, Scanner), nor a
 * hardware register (a media type code directly followed by an address, e.g. R12 or F0), nor
 * an instruction mnemonic of the instruction-set file Sasm32.ins beside this library (the
 * format that ResWordTable.ReadInstructionSetFile reads).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

enum { Symb_OK, Symb_NotChar, Symb_TooLong, Symb_foundCompilerKeyword, Symb_foundHardwareReg, Symb_foundOpCode };

#define PCD_MAXSYMBOLLEN 80

static const char *keywords[] = {
	"EQU", "DEF", "LEQU", "LDEF", "GEQU", "PEQU", "TEQU", "XEQU", "OEQU", "PUBL", "EXTN", "DOC", "GROUP",
	"ECOB", "EXOB", "EFB", "EPB", "ESB", "EST", "ETR", "EDB", "EDBX", "ETEXT",
	"H", "L", "P", "Z", "N", "E", "Q", "D", "B", "W", "MACRO", "ENDM", "EXITM", NULL
};

/* Media type codes: reserved words alone, hardware registers when an address follows. */
static const char *types[] = {
	"R", "T", "C", "TC", "I", "O", "IO", "F", "K", "DB", "DBX", "IB", "M", "TEXT", "X", "SEMA", "S",
	"COB", "XOB", "FB", "PB", "SB", "IST", "ST", "TR", NULL
};

static char **mnemonics = NULL;
static int nMnemonics = -1;

static int inList(const char *s, size_t len, const char **list)
{
	for (; *list; list++)
		if (strlen(*list) == len && strncasecmp(s, *list, len) == 0)
			return 1;
	return 0;
}

/* Reads the mnemonics ("NAME = opcode1, opcode2, operands...") of Sasm32.ins once. */
static void loadMnemonics(void)
{
	Dl_info info;
	char path[4096], line[512];
	FILE *f = NULL;
	int inComment = 0;

	nMnemonics = 0;
	if (dladdr((void *)loadMnemonics, &info) && info.dli_fname && strlen(info.dli_fname) < sizeof(path) - 16)
	{
		strcpy(path, info.dli_fname);
		char *slash = strrchr(path, '/');
		strcpy(slash ? slash + 1 : path, "Sasm32.ins");
		f = fopen(path, "r");
	}
	if (!f)
		return;
	while (fgets(line, sizeof(line), f))
	{
		char *s = line, *eq;
		line[strcspn(line, ";#\r\n")] = 0;
		while (isspace((unsigned char)*s))
			s++;
		if (strncmp(s, "/*", 2) == 0) { inComment++; continue; }
		if (strncmp(s, "*/", 2) == 0) { inComment--; continue; }
		if (inComment > 0 || *s == '[' || !(eq = strchr(s, '=')))
			continue;
		while (eq > s && isspace((unsigned char)eq[-1]))
			eq--;
		*eq = 0;
		if (*s == 0 || strcasecmp(s, "revision") == 0)
			continue;
		mnemonics = realloc(mnemonics, (nMnemonics + 1) * sizeof(char *));
		mnemonics[nMnemonics++] = strdup(s);
	}
	fclose(f);
}

static int checkSymbol(const char *name, int bAcceptGroups, int bInternal)
{
	size_t len, i, t, dot = 0;

	if (name == NULL || name[0] == 0)
		return Symb_NotChar;
	len = strlen(name);
	if (len > PCD_MAXSYMBOLLEN)
		return Symb_TooLong;
	if (!(isalpha((unsigned char)name[0]) || (name[0] == '_' && bInternal)))
		return Symb_NotChar;
	for (i = 1; i < len; i++)
	{
		unsigned char c = (unsigned char)name[i];
		if (c == '.')
		{
			if (!bAcceptGroups || name[i + 1] == '.' || name[i + 1] == 0)
				return Symb_NotChar;
			dot = i;
		}
		else if (!isalnum(c) && c != '_')
			return Symb_NotChar;
	}
	if (dot && !isalpha((unsigned char)name[dot + 1]))
		return Symb_NotChar;

	if (inList(name, len, keywords) || inList(name, len, types))
		return Symb_foundCompilerKeyword;
	for (t = len; t > 0 && isdigit((unsigned char)name[t - 1]); t--)
		;
	if (t > 0 && t < len && inList(name, t, types))
		return Symb_foundHardwareReg;

	if (nMnemonics < 0)
		loadMnemonics();
	for (i = 0; i < (size_t)nMnemonics; i++)
		if (strcasecmp(name, mnemonics[i]) == 0)
			return Symb_foundOpCode;
	return Symb_OK;
}

/* A user symbol: no leading '_'. */
int PcdIsSymbolValid(const char *pszSymName, int bAcceptGroups)
{
	return checkSymbol(pszSymName, bAcceptGroups, 0);
}

/* A symbol of the assembler or the system: may start with '_'. */
int PcdIsInternalSymbolValid(const char *pszSymName, int bAcceptGroups)
{
	return checkSymbol(pszSymName, bAcceptGroups, 1);
}

/* Text of an IEEE float, 7 significant digits, always with a '.' or an exponent. */
void PcdIEEEFloatToA(float f, char *pszValue)
{
	sprintf(pszValue, "%.7G", f);
	if (strpbrk(pszValue, ".EN") == NULL)
		strcat(pszValue, ".0");
}

/*
 * The data list of a built program. The program file comes from the build tool outside this
 * project; here a plain text file stands for it, one public symbol a line:
 *     NAME  TYPE  VALUE  [COMMENT]
 * TYPE is a media letter (F, R, K, T, C, I, O), VALUE its decimal address or value; empty lines
 * and lines starting with ';' are skipped.
 */
enum { PCDDATALIST_OK = 0, PCDDATALIST_CANTOPEN = -1, PCDDATALIST_BADFILE = -2, PCDDATALIST_NOTFOUND = -5,
	PCDDATALIST_BADPARAM = -11 };
enum { PCD_SORTBY_NONE = -1, PCD_SEARCHBY_NAME = 0 };
#define PCDSCOPEFLAG_PUBLIC 0x20
#define PCDSYMFLG_PUBLIC 0x01

#pragma pack(push, 1)
typedef struct
{
	char SymbolName[PCD_MAXSYMBOLLEN + 1];
	char Comment[81];
	unsigned char Module, Type, Units, Flags;
	unsigned int Value;
	unsigned short ArraySize;
	unsigned int XrefOffset, Index;
	char sExpression[256];
} PCDSYM2;

typedef struct
{
	char symbolName[PCD_MAXSYMBOLLEN + 1];
	char moduleName[260];
	unsigned int typeFlags, scopeFlags, byValue, value;
} PCDDATAFILTER;
#pragma pack(pop)

/* Media letter, its TYPE code (PCD_IOTYPE, PCD_FTYPE, PCD_TCTYPE, PCD_RTYPE, PCD_KTYPE) and its PCDTYPEFLAG bit. */
static const struct { const char *letter; unsigned char type; unsigned int typeFlag; } mediaTypes[] = {
	{ "I", 2, 0x10 }, { "O", 2, 0x20 }, { "F", 3, 0x08 }, { "T", 4, 0x02 }, { "C", 4, 0x04 }, { "R", 5, 0x01 },
	{ "K", 6, 0x10000000 }, { NULL, 0, 0 }
};

typedef struct { PCDSYM2 sym; unsigned int typeFlag; } DataEntry;
typedef struct { DataEntry *entries; int nEntries; int *built; int nBuilt; } DataList;

void *PcdDataListOpen(const char *pcdFilename, int *pErrorNo)
{
	char line[1024];
	FILE *f = fopen(pcdFilename, "r");
	DataList *list;

	if (!f)
	{
		*pErrorNo = PCDDATALIST_CANTOPEN;
		return NULL;
	}
	list = calloc(1, sizeof(DataList));
	while (fgets(line, sizeof(line), f))
	{
		char *name = strtok(line, " \t\r\n"), *type, *value, *end, *comment;
		DataEntry e;
		int t;

		if (!name || *name == ';')
			continue;
		type = strtok(NULL, " \t\r\n");
		value = strtok(NULL, " \t\r\n");
		comment = strtok(NULL, "\r\n");
		for (t = 0; type && mediaTypes[t].letter && strcasecmp(type, mediaTypes[t].letter) != 0; t++)
			;
		if (!type || !mediaTypes[t].letter || !value || strlen(name) > PCD_MAXSYMBOLLEN)
			break;
		memset(&e, 0, sizeof(e));
		e.sym.Value = strtoul(value, &end, 10);
		if (*end != 0)
			break;
		strcpy(e.sym.SymbolName, name);
		while (comment && isspace((unsigned char)*comment))
			comment++;
		snprintf(e.sym.Comment, sizeof(e.sym.Comment), "%s", comment ? comment : "");
		snprintf(e.sym.sExpression, sizeof(e.sym.sExpression), "%s", value);
		e.sym.Type = mediaTypes[t].type;
		e.sym.Flags = PCDSYMFLG_PUBLIC;
		e.typeFlag = mediaTypes[t].typeFlag;
		list->entries = realloc(list->entries, (list->nEntries + 1) * sizeof(DataEntry));
		list->entries[list->nEntries++] = e;
	}
	*pErrorNo = feof(f) ? PCDDATALIST_OK : PCDDATALIST_BADFILE;
	fclose(f);
	if (*pErrorNo != PCDDATALIST_OK)
	{
		free(list->entries);
		free(list);
		return NULL;
	}
	return list;
}

void PcdDataListClose(DataList *list)
{
	if (!list)
		return;
	free(list->entries);
	free(list->built);
	free(list);
}

/* Lists the public symbols of the types in the filter, in the order of the file. */
int PcdDataListBuild(DataList *list, const PCDDATAFILTER *pFilter, int sortBy)
{
	int i;

	if (!list || sortBy != PCD_SORTBY_NONE)
		return PCDDATALIST_BADPARAM;
	list->built = realloc(list->built, (list->nEntries + 1) * sizeof(int));
	list->nBuilt = 0;
	for (i = 0; i < list->nEntries; i++)
		if ((pFilter->scopeFlags & PCDSCOPEFLAG_PUBLIC) && (pFilter->typeFlags & list->entries[i].typeFlag))
			list->built[list->nBuilt++] = i;
	return list->nBuilt;
}

int PcdDataListGet(DataList *list, PCDSYM2 *pSym, int index)
{
	if (!list || index < 0 || index >= list->nBuilt)
		return PCDDATALIST_BADPARAM;
	*pSym = list->entries[list->built[index]].sym;
	pSym->Index = index;
	return PCDDATALIST_OK;
}

/* Finds a symbol of the built list by name, ignoring case, from startIndex on (or back). */
int PcdDataListFind(DataList *list, PCDSYM2 *pSym, int searchBy, int startIndex, int searchBackwards)
{
	int i, step = searchBackwards ? -1 : 1;

	if (!list || searchBy != PCD_SEARCHBY_NAME)
		return PCDDATALIST_BADPARAM;
	for (i = startIndex; i >= 0 && i < list->nBuilt; i += step)
		if (strcasecmp(list->entries[list->built[i]].sym.SymbolName, pSym->SymbolName) == 0)
		{
			PcdDataListGet(list, pSym, i);
			return i;
		}
	return PCDDATALIST_NOTFOUND;
}
