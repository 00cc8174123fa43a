/* PACSDK.c: a plain stand-in for the controller's native SDK, PACSDK.dll, which these
 * machines lack. It is not the SDK: it keeps one simulated controller in memory (a table
 * of named properties, loopback serial ports, a registry, slot interrupts, backplane timers
 * and I/O maps) and exports only the entry points that PACNET names, plus the
 * pacsdk_stub_* control calls for tests and tries. stubs/PACSDK.targets builds it into
 * PACSDK.dll.so, the file .NET on Linux loads for DllImport("PACSDK.dll"). */
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

typedef int (*callback)(void);

/* The ErrCode values that the stand-in sets, with the text pac_GetErrorMessage writes. */
#define ERRORS(X) X(PAC_ERR_SUCCESS, 0) X(PAC_ERR_UNKNOWN, 0x1) \
    X(PAC_ERR_SLOT_REGISTERED, 0x10001) X(PAC_ERR_SLOT_NOT_REGISTERED, 0x10002) \
    X(PAC_ERR_INVALID_MAC, 0x10004) X(PAC_ERR_INVALID_COMPORT_NUMBER, 0x10005) \
    X(PAC_ERR_MODULE_UNEXISTS, 0x10007) X(PAC_ERR_INVALID_SLOT_NUMBER, 0x10008) \
    X(PAC_ERR_WDT_INVALID_VALUE, 0x12001) X(PAC_ERR_WDT_UNEXIST, 0x12002) \
    X(PAC_ERR_UART_CHECKSUM, 0x14001) X(PAC_ERR_UART_READ_TIMEOUT, 0x14002) \
    X(PAC_ERR_UART_OPEN_FAILED, 0x14006) X(PAC_ERR_UART_INVALID_VALUE, 0x14008) \
    X(PAC_ERR_UART_INTERNAL_BUFFER_OVERFLOW, 0x14009) X(PAC_ERR_IO_INT_MODE, 0x15006) \
    X(PAC_ERR_BPTIMER_REGISTERED, 0x16001) X(PAC_ERR_BPTIMER_NOT_REGISTERED, 0x16002)
#define CODE(name, code) name = code,
#define TEXT(name, code) { code, #name },
enum { ERRORS(CODE) };
static const struct { unsigned code; const char *text; } messages[] = { ERRORS(TEXT) };

static unsigned last_error;

static bool fail(unsigned code)
{
    last_error = code;
    return false;
}

void pac_SetLastError(unsigned code) { last_error = code; }
unsigned pac_GetLastError(void) { return last_error; }
void pac_ClearLastError(void) { last_error = 0; }

void pac_GetErrorMessage(unsigned code, char *buffer)
{
    for (size_t i = 0; i < sizeof messages / sizeof *messages; i++)
        if (messages[i].code == code) {
            strcpy(buffer, messages[i].text);
            return;
        }
    sprintf(buffer, "unknown error 0x%X", code);
}

/* The controller's properties: what it reports, and what a person would see or hear on it. */
static const char *const defaults[][2] = {
    { "BackplaneID", "BP-8S-0001" }, { "CPUVersion", "ATOM E3815 1.46GHz" },
    { "OSVersion", "01040002" }, { "SDKVersion", "2.1.0.4" }, { "EbootVersion", "01000312" },
    { "SerialNumber", "01A2B3C4D5E6F708" }, { "Mac1", "000DE0A1B2C3" }, { "Mac2", "000DE0A1B2C4" },
    { "SlotCount", "8" }, { "DIPSwitch", "5" }, { "RotaryID", "3" }, { "Battery1", "1" },
    { "Battery2", "1" }, { "CPUType", "2" }, { "CPUTemperature", "45" }, { "BackwardCompatible", "0" },
    { "Slot0", "DI-16A,195,1.02" }, { "Slot1", "DO-16B,192,1.01" }, { "Slot3", "DIO-88C,194,2.00" },
    { "Slot5", "DIO-1616D,226,1.10" }, { "BuzzerFreq", "2000" }, { "BuzzerDuty", "50" },
};
static struct { char name[32], value[128]; } props[128];
static int prop_count;

void pacsdk_stub_set(const char *name, const char *value)
{
    int i = 0;
    while (i < prop_count && strcmp(props[i].name, name))
        i++;
    if (i == prop_count) {
        if (prop_count == sizeof props / sizeof *props)
            return;
        snprintf(props[prop_count++].name, sizeof props[i].name, "%s", name);
    }
    snprintf(props[i].value, sizeof props[i].value, "%s", value);
}

const char *pacsdk_stub_get(const char *name)
{
    for (int i = 0; i < prop_count; i++)
        if (!strcmp(props[i].name, name))
            return props[i].value;
    return "";
}

static void set_format(const char *name, const char *format, ...)
{
    char value[128];
    va_list args;
    va_start(args, format);
    vsnprintf(value, sizeof value, format, args);
    va_end(args);
    pacsdk_stub_set(name, value);
}

static int number(const char *name) { return atoi(pacsdk_stub_get(name)); }

/* Every buffer that PACNET hands in for a property holds at least 32 bytes. */
static void put(char *buffer, const char *name) { snprintf(buffer, 32, "%s", pacsdk_stub_get(name)); }

void pac_ResetSystemToDefault(void)
{
    prop_count = 0;
    for (size_t i = 0; i < sizeof defaults / sizeof *defaults; i++)
        pacsdk_stub_set(defaults[i][0], defaults[i][1]);
}

/* Identity, switches and health */
void pac_GetBackplaneID(char *buffer) { put(buffer, "BackplaneID"); }
void pac_GetCPUVersion(char *buffer) { put(buffer, "CPUVersion"); }
void pac_GetOSVersion(char *buffer) { put(buffer, "OSVersion"); }
void pac_GetEbootVersion(char *buffer) { put(buffer, "EbootVersion"); }
int pac_GetSDKVersion(char *buffer) { put(buffer, "SDKVersion"); return 0; }
int pac_GetSerialNumber(char *buffer) { put(buffer, "SerialNumber"); return 0; }
int pac_GetSlotCount(void) { return number("SlotCount"); }
int pac_GetDIPSwitch(void) { return number("DIPSwitch"); }
int pac_GetRotaryID(void) { return number("RotaryID"); }
int _pac_get_CPUtype(void) { return number("CPUType"); }
int pac_GetCPUTempureture(void) { return number("CPUTemperature"); }
bool pac_BackwardCompatible(void) { return number("BackwardCompatible") != 0; }

void pac_GetMacAddress(unsigned char lan, char *buffer)
{
    if (lan == 1 || lan == 2)
        put(buffer, lan == 1 ? "Mac1" : "Mac2");
    else {
        *buffer = 0;
        fail(PAC_ERR_INVALID_MAC);
    }
}

int pac_GetBatteryLevel(int battery)
{
    char name[32];
    snprintf(name, sizeof name, "Battery%d", battery);
    return number(name);
}

bool pac_CheckSDKVersion(unsigned version)
{
    unsigned a = 0, b = 0, c = 0, d = 0;
    sscanf(pacsdk_stub_get("SDKVersion"), "%u.%u.%u.%u", &a, &b, &c, &d);
    return (a << 24 | b << 16 | c << 8 | d) >= version;
}

/* Slots and modules: property SlotN is "name,type,version", empty for an empty slot. */
static int module(int slot, char *name, char *version)
{
    char key[32], n[64] = "", v[64] = "";
    int type = 0;
    snprintf(key, sizeof key, "Slot%d", slot);
    if (slot < 0 || slot >= number("SlotCount"))
        fail(PAC_ERR_INVALID_SLOT_NUMBER);
    else if (sscanf(pacsdk_stub_get(key), "%63[^,],%d,%63s", n, &type, v) < 2)
        fail(PAC_ERR_MODULE_UNEXISTS);
    if (!type)
        *n = *v = 0;
    if (name)
        strcpy(name, n);
    if (version)
        strcpy(version, v);
    return type;
}

int pac_GetModuleName(unsigned char slot, char *name) { return module(slot, name, NULL); }
int pac_GetModuleType(int slot) { return module(slot, NULL, NULL); }
int pac_GetModuleVersion(int slot, char *version) { return module(slot, NULL, version); }
bool pac_ModuleExists(void *port, unsigned char slot) { return module(slot, NULL, NULL) != 0; }

/* Buzzer, LEDs and system control */
void pac_BuzzerBeep(int count, long long ms) { set_format("Beep", "%d,%lld", count, ms); }
void pac_StopBuzzer(void) { pacsdk_stub_set("Beep", ""); }

void pac_SetBuzzerFreqDuty(int freq, int duty)
{
    set_format("BuzzerFreq", "%d", freq);
    set_format("BuzzerDuty", "%d", duty);
}

void pac_GetBuzzerFreqDuty(int *freq, int *duty)
{
    *freq = number("BuzzerFreq");
    *duty = number("BuzzerDuty");
}

void pac_EnableLED(int on) { set_format("LED", "%d", on != 0); }

void pac_EnableLEDs(int pin, int on)
{
    char name[32];
    snprintf(name, sizeof name, "LED%d", pin);
    set_format(name, "%d", on != 0);
}

void pac_Reboot(void) { set_format("Reboot", "%d", number("Reboot") + 1); }
void pac_EnableRetrigger(unsigned char value) { set_format("Retrigger", "%d", value); }
void pac_RegistryHotPlug(unsigned window, unsigned message) { set_format("HotPlug", "%u,%u", window, message); }

void pac_UnregistryHotPlug(unsigned window)
{
    if (strtoul(pacsdk_stub_get("HotPlug"), NULL, 10) == window)
        pacsdk_stub_set("HotPlug", "");
}

/* Watchdogs: PAC_WDT_HW (0) and PAC_WDT_OS (1). The stand-in never expires one. */
static struct { bool on; unsigned time; } watchdogs[2];

static bool watchdog(int wdt) { return wdt == 0 || wdt == 1 || fail(PAC_ERR_WDT_UNEXIST); }

bool pac_SetWatchDogTime(int wdt, unsigned time)
{
    if (!watchdog(wdt))
        return false;
    if (!time)
        return fail(PAC_ERR_WDT_INVALID_VALUE);
    watchdogs[wdt].time = time;
    return true;
}

bool pac_EnableWatchDog(int wdt, unsigned time) { return pac_SetWatchDogTime(wdt, time) && (watchdogs[wdt].on = true); }
void pac_DisableWatchDog(int wdt) { if (watchdog(wdt)) watchdogs[wdt].on = false; }
bool pac_GetWatchDogState(int wdt) { return watchdog(wdt) && watchdogs[wdt].on; }
unsigned pac_GetWatchDogTime(int wdt) { return watchdog(wdt) ? watchdogs[wdt].time : 0; }
unsigned pac_RefreshWatchDog(int wdt) { return pac_GetWatchDogTime(wdt); }

/* Raw I/O: a 64 KiB I/O map, and a 256-byte space for each slot. */
static unsigned char io_map[65536], slot_space[256][256], current_slot;

unsigned char _pac_inp(int address) { return io_map[address & 0xFFFF]; }
void _pac_outp(int address, int value) { io_map[address & 0xFFFF] = value; }
void pac_ChangeSlot(unsigned char slot) { current_slot = slot; }
unsigned char _pac_slot_inp(int address) { return slot_space[current_slot][address & 0xFF]; }
void _pac_slot_outp(int slot, int address, int value) { slot_space[slot & 0xFF][address & 0xFF] = value; }

/* Serial ports COM1 to COM4, each a loopback: what it sends comes back as its input. */
static struct port {
    bool open, checksum;
    char terminator[8];
    unsigned timeouts[4];
    size_t size;
    unsigned char input[4096];
} ports[4];

static struct port *open_port(void *handle)
{
    for (int i = 0; i < 4; i++)
        if (handle == &ports[i] && ports[i].open)
            return &ports[i];
    fail(PAC_ERR_UART_INVALID_VALUE);
    return NULL;
}

void *uart_Open(const char *connection)
{
    int com, data_bits, stop_bits, end = 0;
    long baud;
    char parity;
    if (sscanf(connection, "COM%d,%ld,%c,%d,%d%n", &com, &baud, &parity, &data_bits, &stop_bits, &end) != 5
        || connection[end] || !strchr("NEOMS", parity))
        fail(PAC_ERR_UART_OPEN_FAILED);
    else if (com < 1 || com > 4)
        fail(PAC_ERR_INVALID_COMPORT_NUMBER);
    else if (ports[com - 1].open)
        fail(PAC_ERR_UART_OPEN_FAILED);
    else {
        struct port *port = &ports[com - 1];
        memset(port, 0, sizeof *port);
        port->open = true;
        strcpy(port->terminator, "\r");
        return port;
    }
    return (void *)-1;
}

bool uart_Close(void *handle)
{
    struct port *port = open_port(handle);
    if (port)
        port->open = false;
    return port != NULL;
}

static unsigned checksum(const unsigned char *bytes, size_t length)
{
    unsigned sum = 0;
    while (length--)
        sum += *bytes++;
    return sum & 0xFF;
}

static bool append(struct port *port, const void *bytes, size_t length)
{
    if (length > sizeof port->input - port->size)
        return fail(PAC_ERR_UART_INTERNAL_BUFFER_OVERFLOW);
    memcpy(port->input + port->size, bytes, length);
    port->size += length;
    return true;
}

static void take(struct port *port, size_t length)
{
    port->size -= length;
    memmove(port->input, port->input + length, port->size);
}

static bool send_text(void *handle, const char *text, size_t length)
{
    struct port *port = open_port(handle);
    char sum[3];
    if (!port)
        return false;
    snprintf(sum, sizeof sum, "%02X", checksum((const unsigned char *)text, length));
    return append(port, text, length) && (!port->checksum || append(port, sum, 2))
        && append(port, port->terminator, strlen(port->terminator));
}

/* Takes the next message up to the terminator into a buffer of size bytes. */
static bool receive_text(void *handle, char *buffer, size_t size)
{
    struct port *port = open_port(handle);
    size_t end = 0, length, term;
    bool valid = true;
    char sum[3];
    if (!port)
        return false;
    term = strlen(port->terminator);
    while (end + term <= port->size && memcmp(port->input + end, port->terminator, term))
        end++;
    if (end + term > port->size)
        return fail(PAC_ERR_UART_READ_TIMEOUT);
    length = end;
    if (port->checksum) {
        length = end < 2 ? 0 : end - 2;
        snprintf(sum, sizeof sum, "%02X", checksum(port->input, length));
        valid = end >= 2 && !memcmp(port->input + length, sum, 2);
    }
    if (length >= size)
        return fail(PAC_ERR_UART_INTERNAL_BUFFER_OVERFLOW);
    memcpy(buffer, port->input, length);
    buffer[length] = 0;
    take(port, end + term);
    return valid || fail(PAC_ERR_UART_CHECKSUM);
}

bool uart_Send(void *handle, const char *text) { return send_text(handle, text, strlen(text)); }
bool uart_Recv(void *handle, char *buffer) { return receive_text(handle, buffer, SIZE_MAX); }
bool uart_SendCmd(void *handle, const char *command, char *result) { return uart_Send(handle, command) && uart_Recv(handle, result); }
bool uart_SendExt(void *handle, const char *text, unsigned out_Len) { return send_text(handle, text, strnlen(text, out_Len)); }
bool uart_RecvExt(void *handle, char *buffer, unsigned in_Len) { return receive_text(handle, buffer, in_Len); }

bool uart_SendCmdExt(void *handle, const char *command, unsigned in_Len, char *result, unsigned out_Len)
{
    return uart_SendExt(handle, command, in_Len) && uart_RecvExt(handle, result, out_Len);
}

bool uart_BinSend(void *handle, const unsigned char *bytes, unsigned length)
{
    struct port *port = open_port(handle);
    return port && append(port, bytes, length);
}

bool uart_BinRecv(void *handle, unsigned char *buffer, unsigned length)
{
    struct port *port = open_port(handle);
    if (!port)
        return false;
    if (length > port->size)
        return fail(PAC_ERR_UART_READ_TIMEOUT);
    memcpy(buffer, port->input, length);
    take(port, length);
    return true;
}

bool uart_BinSendCmd(void *handle, const unsigned char *command, unsigned in_Len, unsigned char *result, unsigned out_Len)
{
    return uart_BinSend(handle, command, in_Len) && uart_BinRecv(handle, result, out_Len);
}

void uart_EnableCheckSum(void *handle, int enable)
{
    struct port *port = open_port(handle);
    if (port)
        port->checksum = enable;
}

void uart_SetTerminator(void *handle, const char *terminator)
{
    struct port *port = open_port(handle);
    if (port)
        snprintf(port->terminator, sizeof port->terminator, "%s", terminator);
}

void uart_SetTimeOut(void *handle, unsigned msec, int type)
{
    struct port *port = open_port(handle);
    if (port && type >= 0 && type < 4)
        port->timeouts[type] = msec;
}

unsigned uart_GetDataSize(void *handle, int type)
{
    struct port *port = open_port(handle);
    return port && type == 0 ? port->size : 0;
}

/* The loopback plug joins RTS to CTS (0) and DTR to DSR (1) and CD (3); RI (2) stays 0. */
unsigned uart_GetLineStatus(void *handle, int pin) { return open_port(handle) && (pin == 0 || pin == 1 || pin == 3); }

/* Registry: one list of keys and values in the order they were created, so that a
 * node always stands after its parent. Names are case-insensitive. */
enum { PKT_NONE, PKT_KEY, PKT_STRING, PKT_DWORD };
static struct node {
    struct node *parent, *next;
    int kind;
    bool doomed;
    char *name, *text;
    unsigned dword;
} *first, **last = &first;

static struct node *child(struct node *parent, const char *name, size_t length)
{
    for (struct node *node = first; node; node = node->next)
        if (node->parent == parent && strlen(node->name) == length && !strncasecmp(node->name, name, length))
            return node;
    return NULL;
}

static struct node *add(struct node *parent, const char *name, size_t length, int kind)
{
    struct node *node = calloc(1, sizeof *node);
    node->parent = parent;
    node->kind = kind;
    node->name = strndup(name, length);
    *last = node;
    last = &node->next;
    return node;
}

/* The node a backslash-separated path names; with create, missing keys below a root are made. */
static struct node *find(const char *path, bool create)
{
    struct node *node = NULL;
    for (;;) {
        size_t length = strcspn(path, "\\");
        struct node *next = child(node, path, length);
        if (!next && create && node && node->kind == PKT_KEY)
            next = add(node, path, length, PKT_KEY);
        if (!(node = next) || !path[length])
            return node;
        path += length + 1;
    }
}

static struct node *found(const char *path, int kind)
{
    struct node *node = find(path, false);
    if (node && node->kind == kind)
        return node;
    fail(PAC_ERR_UNKNOWN);
    return NULL;
}

/* The value that path names inside an existing key, made there when missing. */
static struct node *set_value(const char *path, int kind)
{
    const char *name = strrchr(path, '\\');
    struct node *key = NULL, *value;
    if (name) {
        char *key_path = strndup(path, name - path);
        key = find(key_path, false);
        free(key_path);
        name++;
    }
    if (!key || key->kind != PKT_KEY)
        return fail(PAC_ERR_UNKNOWN), NULL;
    value = child(key, name, strlen(name));
    if (!value)
        value = add(key, name, strlen(name), kind);
    else if (value->kind == PKT_KEY)
        return fail(PAC_ERR_UNKNOWN), NULL;
    value->kind = kind;
    return value;
}

/* Drops node with everything below it. */
static bool drop(struct node *node)
{
    struct node **link = &first, *each;
    if (!node)
        return fail(PAC_ERR_UNKNOWN);
    for (each = first; each; each = each->next)
        each->doomed = each == node || (each->parent && each->parent->doomed);
    while ((each = *link)) {
        if (!each->doomed) {
            link = &each->next;
            continue;
        }
        *link = each->next;
        free(each->name);
        free(each->text);
        free(each);
    }
    last = link;
    return true;
}

/* The index-th subkey (keys) or value (!keys) of a key, in creation order; count gets how many there are. */
static struct node *nth(const char *path, bool keys, unsigned index, unsigned *count)
{
    struct node *key = find(path, false);
    unsigned i = 0;
    for (struct node *node = first; key && node; node = node->next)
        if (node->parent == key && (node->kind == PKT_KEY) == keys && i++ == index)
            return node;
    if (count)
        *count = i;
    return NULL;
}

static bool name_at(const char *path, bool keys, unsigned index, char *name)
{
    struct node *node = nth(path, keys, index, NULL);
    if (!node)
        return fail(PAC_ERR_UNKNOWN);
    strcpy(name, node->name);
    return true;
}

bool pac_RegCreateKey(const char *path)
{
    struct node *node = find(path, true);
    return (node && node->kind == PKT_KEY) || fail(PAC_ERR_UNKNOWN);
}

bool pac_RegKeyExist(const char *path) { return find(path, false) != NULL; }

unsigned pac_RegGetKeyInfo(const char *path)
{
    struct node *node = find(path, false);
    return node ? node->kind : PKT_NONE;
}

bool pac_RegSetString(const char *path, const char *text, unsigned length)
{
    struct node *value = set_value(path, PKT_STRING);
    if (value) {
        free(value->text);
        value->text = strndup(text, length);
    }
    return value != NULL;
}

bool pac_RegSetDWORD(const char *path, unsigned dword)
{
    struct node *value = set_value(path, PKT_DWORD);
    if (value)
        value->dword = dword;
    return value != NULL;
}

bool pac_RegGetString(const char *path, char *buffer, unsigned length)
{
    struct node *value = found(path, PKT_STRING);
    if (value)
        snprintf(buffer, length, "%s", value->text);
    return value != NULL;
}

unsigned pac_RegGetDWORD(const char *path)
{
    struct node *value = found(path, PKT_DWORD);
    return value ? value->dword : 0;
}

unsigned pac_RegCountKey(const char *path)
{
    unsigned count;
    nth(path, true, UINT_MAX, &count);
    return count;
}

unsigned pac_RegCountValue(const char *path)
{
    unsigned count;
    nth(path, false, UINT_MAX, &count);
    return count;
}

bool pac_RegGetKeyByIndex(const char *path, unsigned index, char *name) { return name_at(path, true, index, name); }
bool pac_RegGetValueByIndex(const char *path, unsigned index, char *name) { return name_at(path, false, index, name); }

bool pac_RegDeleteKey(const char *path)
{
    struct node *key = find(path, false);
    return drop(key && key->kind == PKT_KEY && key->parent ? key : NULL);
}

bool pac_RegDeleteValue(const char *path)
{
    struct node *value = find(path, false);
    return drop(value && value->kind != PKT_KEY ? value : NULL);
}

/* The stand-in has no flash to write. */
bool pac_RegSave(const char *path) { return found(path, PKT_KEY) != NULL; }

/* Slot interrupts */
static struct slot {
    callback f;
    bool enabled;
    int trigger, priority;
    void *event;
    unsigned id;
} slots[256];

static struct slot *slot_of(unsigned char slot)
{
    if (slot < number("SlotCount"))
        return &slots[slot];
    fail(PAC_ERR_INVALID_SLOT_NUMBER);
    return NULL;
}

bool pac_RegisterSlotInterrupt(unsigned char slot, callback f)
{
    struct slot *s = slot_of(slot);
    if (s && s->f)
        return fail(PAC_ERR_SLOT_REGISTERED);
    if (s)
        s->f = f;
    return s != NULL;
}

bool pac_UnregisterSlotInterrupt(unsigned char slot)
{
    struct slot *s = slot_of(slot);
    if (s && !s->f)
        return fail(PAC_ERR_SLOT_NOT_REGISTERED);
    if (s)
        s->f = NULL;
    return s != NULL;
}

bool pac_SetTriggerType(unsigned char slot, int type)
{
    struct slot *s = slot_of(slot);
    if (s && (type < 0 || type > 2))
        return fail(PAC_ERR_IO_INT_MODE);
    if (s)
        s->trigger = type;
    return s != NULL;
}

bool pac_SetSlotInterruptPriority(unsigned char slot, int priority)
{
    struct slot *s = slot_of(slot);
    if (s)
        s->priority = priority;
    return s != NULL;
}

/* The event handle is a token for the slot; nothing on these machines waits on it. */
bool pac_InterruptInitialize(unsigned char slot)
{
    struct slot *s = slot_of(slot);
    if (s)
        s->event = s;
    return s != NULL;
}

void pac_EnableSlotInterrupt(unsigned char slot, int enable) { struct slot *s = slot_of(slot); if (s) s->enabled = enable; }
void *pac_GetSlotInterruptEvent(unsigned char slot) { struct slot *s = slot_of(slot); return s ? s->event : NULL; }
void pac_SetSlotInterruptEvent(unsigned char slot, void *event) { struct slot *s = slot_of(slot); if (s) s->event = event; }
unsigned pac_GetSlotInterruptID(unsigned char slot) { struct slot *s = slot_of(slot); return s ? s->id : 0; }
void pac_InterruptDone(unsigned char slot) { struct slot *s = slot_of(slot); if (s) s->id = 0; }

/* Control call: the module in slot raises an interrupt with this ID, on the caller's thread. */
void pacsdk_stub_raise(unsigned char slot, unsigned id)
{
    struct slot *s = &slots[slot];
    if (slot < number("SlotCount") && s->enabled && s->f) {
        s->id = id;
        s->f();
    }
}

/* Backplane timers TIMEROUT (0), TIMER1 and TIMER2, each a thread that calls f at each edge. */
static struct timer {
    pthread_t thread;
    bool running, stop;
    unsigned elapse[2];
    int priority;
    callback f;
} timers[3];
static pthread_mutex_t timer_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t timer_wake = PTHREAD_COND_INITIALIZER;
static struct timespec loaded_at;

static void *tick(void *argument)
{
    struct timer *timer = argument;
    struct timespec at;
    clock_gettime(CLOCK_REALTIME, &at);
    pthread_mutex_lock(&timer_lock);
    for (int edge = 0; !timer->stop; edge ^= 1) {
        long long ns = at.tv_nsec + 1000LL * timer->elapse[edge];
        at.tv_sec += ns / 1000000000;
        at.tv_nsec = ns % 1000000000;
        while (!timer->stop && pthread_cond_timedwait(&timer_wake, &timer_lock, &at) != ETIMEDOUT)
            ;
        if (timer->stop)
            break;
        pthread_mutex_unlock(&timer_lock);
        timer->f();
        pthread_mutex_lock(&timer_lock);
    }
    pthread_mutex_unlock(&timer_lock);
    return NULL;
}

static bool start(int type, unsigned high, unsigned low, callback f)
{
    struct timer *timer = &timers[type];
    if (timer->running)
        return fail(PAC_ERR_BPTIMER_REGISTERED);
    timer->elapse[0] = high;
    timer->elapse[1] = low;
    timer->f = f;
    timer->stop = false;
    if (pthread_create(&timer->thread, NULL, tick, timer))
        return fail(PAC_ERR_UNKNOWN);
    return timer->running = true;
}

bool pac_SetBPTimer(int type, unsigned uElapse, callback f)
{
    return (type == 1 || type == 2 || fail(PAC_ERR_UNKNOWN)) && start(type, uElapse, uElapse, f);
}

bool pac_SetBPTimerOut(unsigned high, unsigned low, callback f) { return start(0, high, low, f); }

void pac_KillBPTimer(int type)
{
    struct timer *timer = type >= 0 && type < 3 ? &timers[type] : NULL;
    if (!timer || !timer->running) {
        fail(PAC_ERR_BPTIMER_NOT_REGISTERED);
        return;
    }
    pthread_mutex_lock(&timer_lock);
    timer->stop = true;
    pthread_cond_broadcast(&timer_wake);
    pthread_mutex_unlock(&timer_lock);
    pthread_join(timer->thread, NULL);
    timer->running = false;
}

bool pac_SetBPTimerInterruptPriority(int type, int priority)
{
    if (type < 0 || type > 2)
        return fail(PAC_ERR_UNKNOWN);
    timers[type].priority = priority;
    return true;
}

static long long elapsed_us(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - loaded_at.tv_sec) * 1000000LL + (now.tv_nsec - loaded_at.tv_nsec) / 1000;
}

unsigned pac_GetBPTimerTimeTick_ms(void) { return elapsed_us() / 1000; }
unsigned short pac_GetBPTimerTimeTick_us(void) { return elapsed_us() % 65536; }

__attribute__((constructor)) static void load(void)
{
    static const char *const roots[] = { "HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER", "HKEY_CLASSES_ROOT", "HKEY_USERS" };
    clock_gettime(CLOCK_MONOTONIC, &loaded_at);
    pac_ResetSystemToDefault();
    for (int i = 0; i < 4; i++)
        add(NULL, roots[i], strlen(roots[i]), PKT_KEY);
}
