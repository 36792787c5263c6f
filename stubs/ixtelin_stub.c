/*
 * Stand-in for what no machine here has: the vendor's device command library (OpenDevice and the
 * Get* commands), its HID firmware download library (ActHID_IniDev, ActHID_DownFW), kernel32's
 * named file mapping and user32's RegisterDeviceNotification, and the USB devices themselves.
 * Ixtelin_Common.dll.config maps those DLL names to this library under Mono.
 *
 * The plugged devices are the lines of the text file named by IXTELIN_DEVICES, read again on
 * every call, so editing the file plugs, unplugs, links or charges:
 *   VID PID version [speaker_version dsp_version link charging]
 * VID and PID in hexadecimal, versions as a.b.c, link and charging as 1 or 0. The bracketed part
 * is a dongle that reaches a speaker over the air. A flash writes the new version back.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_DEVICES 16
#define LINE_SIZE 256

typedef struct {
    unsigned vid, pid;
    int own[3], speaker[3], dsp[3];
    int has_speaker, link, charging;
} device;

/* One line of the device file; returns 0 for a line that holds no device. */
static int parse(const char *line, device *d)
{
    memset(d, 0, sizeof *d);
    int n = sscanf(line, "%x %x %d.%d.%d %d.%d.%d %d.%d.%d %d %d", &d->vid, &d->pid,
                   &d->own[0], &d->own[1], &d->own[2], &d->speaker[0], &d->speaker[1], &d->speaker[2],
                   &d->dsp[0], &d->dsp[1], &d->dsp[2], &d->link, &d->charging);
    d->has_speaker = n == 13;
    return n == 5 || n == 13;
}

/* The plugged device with this VID and PID, the index-th of them; returns 0 when none is. */
static int find(unsigned vid, unsigned pid, int index, device *out)
{
    const char *path = getenv("IXTELIN_DEVICES");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[LINE_SIZE];
    int found = 0;
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f))
        found = parse(line, out) && out->vid == vid && out->pid == pid && index-- == 0;
    fclose(f);
    return found;
}

/* Writes the device's line back into the device file, leaving the other lines as they are.
 * The new file replaces the old one whole, so a reader never sees half of it. */
static int save(const device *d)
{
    const char *path = getenv("IXTELIN_DEVICES");
    char lines[MAX_DEVICES * 4][LINE_SIZE], temp[4096];
    int n = 0;
    device old;
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) return 0;
    while (n < MAX_DEVICES * 4 && fgets(lines[n], LINE_SIZE, f)) n++;
    fclose(f);
    snprintf(temp, sizeof temp, "%s.new", path);
    if (!(f = fopen(temp, "w"))) return 0;
    for (int i = 0; i < n; i++) {
        if (!parse(lines[i], &old) || old.vid != d->vid || old.pid != d->pid)
            fputs(lines[i], f);
        else if (d->has_speaker)
            fprintf(f, "%04X %04X %d.%d.%d %d.%d.%d %d.%d.%d %d %d\n", d->vid, d->pid,
                    d->own[0], d->own[1], d->own[2], d->speaker[0], d->speaker[1], d->speaker[2],
                    d->dsp[0], d->dsp[1], d->dsp[2], d->link, d->charging);
        else
            fprintf(f, "%04X %04X %d.%d.%d\n", d->vid, d->pid, d->own[0], d->own[1], d->own[2]);
    }
    return fclose(f) == 0 && rename(temp, path) == 0;
}

/* ---- device command library ---- */

typedef struct { unsigned vid, pid; } handle;
static handle handles[MAX_DEVICES];
static int handle_count;

void *OpenDevice(unsigned short vid, unsigned short pid, int index)
{
    device d;
    if (!find(vid, pid, index, &d)) return NULL;
    for (int i = 0; i < handle_count; i++)
        if (handles[i].vid == vid && handles[i].pid == pid) return &handles[i];
    if (handle_count == MAX_DEVICES) return NULL;
    handles[handle_count] = (handle){ vid, pid };
    return &handles[handle_count++];
}

/* The device behind an open handle, if it is still plugged. */
static int lookup(void *h, device *d)
{
    return h && find(((handle *)h)->vid, ((handle *)h)->pid, 0, d);
}

static int copy_version(const int *version, unsigned char *out, int length)
{
    if (!out || length < 3) return 0;
    memset(out, 0, length);
    for (int i = 0; i < 3; i++) out[i] = (unsigned char)version[i];
    return 1;
}

int GetDongleVersionEx(void *h, unsigned char *out, int length)
{
    device d;
    return lookup(h, &d) && copy_version(d.own, out, length);
}

/* The speaker's version through a linked dongle, else the device's own. */
int GetVersionEx(void *h, unsigned char *out, int length)
{
    device d;
    if (!lookup(h, &d) || (d.has_speaker && !d.link)) return 0;
    return copy_version(d.has_speaker ? d.speaker : d.own, out, length);
}

int GetDSPFWVersionEx(void *h, unsigned char *out, int length)
{
    device d;
    return lookup(h, &d) && d.has_speaker && d.link && copy_version(d.dsp, out, length);
}

int GetWirelessConnectionStatus(void *h, int *connected)
{
    device d;
    if (!lookup(h, &d) || !connected) return 0;
    *connected = d.has_speaker && d.link;
    return 1;
}

int GetDeviceChargingStatus(void *h, unsigned char *status)
{
    device d;
    if (!lookup(h, &d) || !status) return 0;
    *status = d.has_speaker && d.link && d.charging;
    return 1;
}

/* ---- kernel32: named, zeroed blocks kept here, so every caller of a name shares its bytes ---- */

typedef struct { char name[64]; unsigned char *memory; } mapping;
static mapping mappings[8];
static int mapping_count;

void *CreateFileMappingA(int file, void *attributes, unsigned protect, unsigned size_high, unsigned size_low, const char *name)
{
    for (int i = 0; i < mapping_count; i++)
        if (name && strcmp(mappings[i].name, name) == 0) return &mappings[i];
    if (mapping_count == 8 || !name || !(mappings[mapping_count].memory = calloc(size_low + 1, 1))) return NULL;
    snprintf(mappings[mapping_count].name, sizeof mappings[0].name, "%s", name);
    return &mappings[mapping_count++];
}

void *MapViewOfFile(void *h, unsigned access, unsigned offset_high, unsigned offset_low, unsigned size)
{
    return h ? ((mapping *)h)->memory + offset_low : NULL;
}

/* The block of a name, when the program has created it. */
static char *view(const char *name)
{
    for (int i = 0; i < mapping_count; i++)
        if (strcmp(mappings[i].name, name) == 0) return (char *)mappings[i].memory;
    return NULL;
}

/* ---- user32 ---- */

static int notification;

void *RegisterDeviceNotificationW(void *recipient, void *filter, unsigned flags)
{
    return &notification;
}

/* ---- HID firmware download library ---- */

static unsigned target_vid, target_pid;

/* Chooses the device to flash; fails when it isn't plugged. */
int ActHID_IniDev(unsigned short vid, unsigned short pid, unsigned char *report_ids, unsigned char *report_num)
{
    device d;
    int found = find(vid, pid, 0, &d);
    char *status = view("ACTIONS_EXE_HID");
    if (status) snprintf(status, 128, "Device %04X:%04X %s", vid, pid, found ? "ready" : "not found");
    target_vid = found ? vid : 0;
    target_pid = found ? pid : 0;
    return found;
}

/* Flashes the image to the chosen device: index 0 its own firmware, 1 the speaker's, 3 the DSP's.
 * The image's first line is its version. The progress goes to the data mapping as text, 0.0 to 100.0. */
int ActHID_DownFW(const char *path, int index)
{
    int version[3];
    device d;
    FILE *f = path && *path ? fopen(path, "r") : NULL;
    if (!f) return 0;
    int read = fscanf(f, "%d.%d.%d", &version[0], &version[1], &version[2]) == 3;
    fclose(f);
    if (!read || (index != 0 && index != 1 && index != 3)) return 0;
    char *progress = view("ACTIONS_EXE_HID_DATA_MEMERY");
    for (int step = 0; step <= 40; step++) {
        if (progress) snprintf(progress, 128, "%.1f", step * 2.5);
        usleep(50000);
    }
    if (!find(target_vid, target_pid, 0, &d)) return 0;
    if (index != 0 && !d.has_speaker) return 0;
    memcpy(index == 0 ? d.own : index == 1 ? d.speaker : d.dsp, version, sizeof version);
    return save(&d);
}
