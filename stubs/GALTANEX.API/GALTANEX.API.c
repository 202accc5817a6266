/*
 * Stand-in for the vendor's native GALTANEX.API.dll, which 001's CalviriaSDK and StandardSDK call
 * through P/Invoke (Cdecl, ANSI strings, BOOL results). It answers from the simulated recorders
 * of stubs/RecorderSimulator: the folders <root>/<SN>/ (root: RECORDER_SIM_ROOT, else devices/
 * beside this library) whose state.txt says sdk_type=1 (standard SDK) or sdk_type=2 (Calviria),
 * in setting mode. Officer information is kept where the recorder protocol keeps it:
 * settings/000b.txt user no (UTF-8), 000d.txt user name (UTF-16), 000f.txt unit no (UTF-8),
 * 0011.txt unit name (UTF-16), one hex line per write, the last line the latest; the time goes to
 * 0022.txt. A wrong admin password answers status 4.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <iconv.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

typedef struct
{
    char cSerial[8];
    char userNo[7];
    char userName[33];
    char unitNo[13];
    char unitName[33];
} ZFY_INFO;

typedef struct
{
    char sProductID[32];
} ProductID_s;

enum { STATUS_OK = 0, STATUS_FAILED = 1, STATUS_PASSWORD = 4 };
enum { SDK_STANDARD = 1, SDK_CALVIRIA = 2 };
enum { SET_USER_NO = 0x0b, SET_USER_NAME = 0x0d, SET_UNIT_NO = 0x0f, SET_UNIT_NAME = 0x11, SET_DATE_TIME = 0x22 };

/* The callers' device list buffer holds 50 records. */
#define MAX_DEVICES 50
#define PATH_SIZE 4096

/* Folder of the recorder the calls go to: set by SetCurrentActiveDevice or Init_Device. */
static char active[PATH_SIZE];

static void root_folder(char *root)
{
    const char *env = getenv("RECORDER_SIM_ROOT");
    Dl_info info;
    char self[PATH_SIZE];
    if (env && *env)
    {
        snprintf(root, PATH_SIZE, "%s", env);
    }
    else if (dladdr((void *)root_folder, &info) && info.dli_fname)
    {
        snprintf(self, sizeof self, "%s", info.dli_fname);
        snprintf(root, PATH_SIZE, "%s/devices", dirname(self));
    }
    else
    {
        snprintf(root, PATH_SIZE, "devices");
    }
}

static char *trim(char *s)
{
    char *end;
    while (*s == ' ' || *s == '\t')
    {
        s++;
    }
    end = s + strlen(s);
    while (end > s && strchr(" \t\r\n", end[-1]))
    {
        *--end = 0;
    }
    return s;
}

/* Splits a "key=value" line of state.txt in place; 0 for comments and other lines. */
static int parse(char *line, char **key, char **value)
{
    char *eq = strchr(line, '=');
    if (line[0] == '#' || !eq || eq == line)
    {
        return 0;
    }
    *eq = 0;
    *key = trim(line);
    *value = trim(eq + 1);
    return 1;
}

static void state_get(const char *folder, const char *key, const char *fallback, char *out, size_t size)
{
    char path[PATH_SIZE + 16], line[1024], *k, *v;
    FILE *f;
    snprintf(out, size, "%s", fallback);
    snprintf(path, sizeof path, "%s/state.txt", folder);
    if (!(f = fopen(path, "r")))
    {
        return;
    }
    while (fgets(line, sizeof line, f))
    {
        if (parse(line, &k, &v) && strcmp(k, key) == 0)
        {
            snprintf(out, size, "%s", v);
            break;
        }
    }
    fclose(f);
}

static int state_int(const char *folder, const char *key, int fallback)
{
    char text[64];
    int value;
    state_get(folder, key, "", text, sizeof text);
    return sscanf(text, "%d", &value) == 1 ? value : fallback;
}

/* Replaces the line of that key, or appends one; the other lines stay. */
static void state_set(const char *folder, const char *key, const char *value)
{
    char path[PATH_SIZE + 16], line[1024], copy[1024], *text = NULL, *k, *v;
    size_t size = 0;
    int found = 0;
    FILE *in, *out = open_memstream(&text, &size);
    snprintf(path, sizeof path, "%s/state.txt", folder);
    if ((in = fopen(path, "r")))
    {
        while (fgets(line, sizeof line, in))
        {
            strcpy(copy, line);
            if (!found && parse(copy, &k, &v) && strcmp(k, key) == 0)
            {
                fprintf(out, "%s=%s\n", key, value);
                found = 1;
            }
            else
            {
                fprintf(out, "%s%s", line, strchr(line, '\n') ? "" : "\n");
            }
        }
        fclose(in);
    }
    if (!found)
    {
        fprintf(out, "%s=%s\n", key, value);
    }
    fclose(out);
    if ((out = fopen(path, "w")))
    {
        fwrite(text, 1, size, out);
        fclose(out);
    }
    free(text);
}

/* Plugged in (state.txt there, not powered off) and in setting mode. */
static int answers(const char *folder)
{
    char path[PATH_SIZE + 16], power[16], mode[16];
    struct stat st;
    snprintf(path, sizeof path, "%s/state.txt", folder);
    state_get(folder, "power", "on", power, sizeof power);
    state_get(folder, "mode", "setting", mode, sizeof mode);
    return stat(path, &st) == 0 && strcmp(power, "off") != 0 && strcmp(mode, "setting") == 0;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* Folders of the recorders of that SDK type that answer, by serial number; count returned. */
static int recorders(int sdkType, char **folders, int max)
{
    char root[PATH_SIZE], folder[PATH_SIZE * 2];
    struct dirent *entry;
    int count = 0;
    DIR *dir;
    root_folder(root);
    if (!(dir = opendir(root)))
    {
        return 0;
    }
    while ((entry = readdir(dir)) && count < max)
    {
        snprintf(folder, sizeof folder, "%s/%s", root, entry->d_name);
        if (entry->d_name[0] != '.' && answers(folder) && state_int(folder, "sdk_type", 0) == sdkType)
        {
            folders[count++] = strdup(folder);
        }
    }
    closedir(dir);
    qsort(folders, count, sizeof *folders, by_name);
    return count;
}

/* Every device call: the active recorder must answer and, when one is given, take the password. */
static int begin(const char *password, int checkPassword, uint16_t *status)
{
    char admin[256];
    if (!active[0] || !answers(active))
    {
        *status = STATUS_FAILED;
        return 0;
    }
    state_get(active, "admin_password", "", admin, sizeof admin);
    if (checkPassword && strcmp(password ? password : "", admin) != 0)
    {
        *status = STATUS_PASSWORD;
        return 0;
    }
    *status = STATUS_OK;
    return 1;
}

/* Converts text between encodings, only whole characters, at most size bytes; bytes written. */
static size_t convert(const char *to, const char *from, const char *in, size_t length, char *out, size_t size)
{
    iconv_t cd = iconv_open(to, from);
    char *src = (char *)in, *dst = out;
    size_t left = size;
    if (cd == (iconv_t)-1)
    {
        return 0;
    }
    iconv(cd, &src, &length, &dst, &left);
    iconv_close(cd);
    return size - left;
}

static void setting_path(int setCode, char *path)
{
    snprintf(path, PATH_SIZE * 2, "%s/settings/%04x.txt", active, setCode);
}

/* The latest value a SET stored (the last hex line of its file), cut at the first zero character. */
static void read_text(int setCode, const char *encoding, char *field, size_t size)
{
    char path[PATH_SIZE * 2], line[2048], last[2048] = "";
    unsigned char data[1024];
    size_t length = 0, step = strcmp(encoding, "UTF-8") ? 2 : 1, n = 0;
    unsigned int byte;
    FILE *f;
    setting_path(setCode, path);
    if ((f = fopen(path, "r")))
    {
        while (fgets(line, sizeof line, f))
        {
            strcpy(last, trim(line));
        }
        fclose(f);
    }
    while (length < sizeof data && sscanf(last + 2 * length, "%2x", &byte) == 1)
    {
        data[length++] = (unsigned char)byte;
    }
    while (n + step <= length && (data[n] || data[n + step - 1]))
    {
        n += step;
    }
    memset(field, 0, size);
    convert("UTF-8", encoding, (char *)data, n, field, size - 1);
}

/* Stores a value as a SET does: one more hex line in settings/<code>.txt. */
static void write_text(int setCode, const char *encoding, const char *text)
{
    char path[PATH_SIZE * 2], data[512];
    size_t length = convert(encoding, "UTF-8", text, strlen(text), data, sizeof data), i;
    FILE *f;
    snprintf(path, sizeof path, "%s/settings", active);
    mkdir(path, 0777);
    setting_path(setCode, path);
    if ((f = fopen(path, "a")))
    {
        for (i = 0; i < length; i++)
        {
            fprintf(f, "%02X", (unsigned char)data[i]);
        }
        fputc('\n', f);
        fclose(f);
    }
}

static void id_code(char *idCode)
{
    char code[6];
    state_get(active, "id_code", "", code, sizeof code);
    if (idCode)
    {
        strcpy(idCode, code);
    }
}

/* Standard SDK: connects to the first standard-SDK recorder and gives its id code. */
int Init_Device(char *idCode, uint16_t *status)
{
    char *folders[MAX_DEVICES];
    int count = recorders(SDK_STANDARD, folders, MAX_DEVICES), i;
    active[0] = 0;
    if (count > 0)
    {
        snprintf(active, sizeof active, "%s", folders[0]);
    }
    for (i = 0; i < count; i++)
    {
        free(folders[i]);
    }
    if (!begin(NULL, 0, status))
    {
        return 0;
    }
    id_code(idCode);
    return 1;
}

int GetIDCode(char *idCode, uint16_t *status)
{
    if (!begin(NULL, 0, status))
    {
        return 0;
    }
    id_code(idCode);
    return 1;
}

int GetZFYInfo(ZFY_INFO *info, const char *adminPwd, uint16_t *status)
{
    char *sn = strrchr(active, '/');
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    memset(info, 0, sizeof *info);
    snprintf(info->cSerial, sizeof info->cSerial, "%s", sn ? sn + 1 : active);
    read_text(SET_USER_NO, "UTF-8", info->userNo, sizeof info->userNo);
    read_text(SET_USER_NAME, "UTF-16LE", info->userName, sizeof info->userName);
    read_text(SET_UNIT_NO, "UTF-8", info->unitNo, sizeof info->unitNo);
    read_text(SET_UNIT_NAME, "UTF-16LE", info->unitName, sizeof info->unitName);
    return 1;
}

/* Writes the officer fields; the serial number is the recorder's own and is not written. */
int WriteZFYInfo(ZFY_INFO *info, const char *adminPwd, uint16_t *status)
{
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    write_text(SET_USER_NO, "UTF-8", info->userNo);
    write_text(SET_USER_NAME, "UTF-16LE", info->userName);
    write_text(SET_UNIT_NO, "UTF-8", info->unitNo);
    write_text(SET_UNIT_NAME, "UTF-16LE", info->unitName);
    return 1;
}

/* Sets the recorder's clock to the host's local time, as the protocol's SET_DATE_TIME text. */
int SyncDevTime(const char *adminPwd, uint16_t *status)
{
    char text[32];
    time_t now = time(NULL);
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    strftime(text, sizeof text, "%Y-%m-%d %H:%M:%S", localtime(&now));
    write_text(SET_DATE_TIME, "UTF-8", text);
    return 1;
}

/* Switches the recorder to disk mode (mass storage). */
int SetMSDC(const char *adminPwd, uint16_t *status)
{
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    state_set(active, "mode", "disk");
    return 1;
}

/* The screen size, state key resolution as WIDTHxHEIGHT (320x240 when not given). */
int ReadDeviceResolution(int32_t *width, int32_t *height, const char *adminPwd, uint16_t *status)
{
    char text[64];
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    state_get(active, "resolution", "320x240", text, sizeof text);
    if (sscanf(text, "%dx%d", width, height) != 2)
    {
        *status = STATUS_FAILED;
        return 0;
    }
    return 1;
}

int ReadDeviceBatteryDumpEnergy(int32_t *battery, const char *adminPwd, uint16_t *status)
{
    if (!begin(adminPwd, 1, status))
    {
        return 0;
    }
    *battery = state_int(active, "battery", 100);
    return 1;
}

/* Calviria: the product ids (state key product_id, else the SN) of the Calviria recorders. */
int GetDeviceList(ProductID_s *list, uint32_t *size)
{
    char *folders[MAX_DEVICES];
    int count = recorders(SDK_CALVIRIA, folders, MAX_DEVICES), i;
    for (i = 0; i < count; i++)
    {
        memset(&list[i], 0, sizeof list[i]);
        state_get(folders[i], "product_id", strrchr(folders[i], '/') + 1, list[i].sProductID, sizeof list[i].sProductID);
        free(folders[i]);
    }
    *size = (uint32_t)count;
    return 1;
}

/* Calviria: the later calls go to the Calviria recorder with that product id. */
int SetCurrentActiveDevice(ProductID_s productId)
{
    char *folders[MAX_DEVICES], id[sizeof productId.sProductID];
    int count = recorders(SDK_CALVIRIA, folders, MAX_DEVICES), i;
    active[0] = 0;
    for (i = 0; i < count; i++)
    {
        state_get(folders[i], "product_id", strrchr(folders[i], '/') + 1, id, sizeof id);
        if (!active[0] && strncmp(id, productId.sProductID, sizeof id) == 0)
        {
            snprintf(active, sizeof active, "%s", folders[i]);
        }
        free(folders[i]);
    }
    return active[0] != 0;
}
