/*
 * Stand-in for the Windows IP helper library (Iphlpapi.dll), which is not to be had on Linux.
 * It holds the calls HardwareEthernetARPTable.cs makes and keeps the ARP table for real: the
 * host's table read from /proc/net/arp (dynamic rows) plus the static rows this process created.
 * Mono finds it through the dllmap in Lanbenia.dll.config. Built by build-and-test.sh:
 *   gcc -shared -fPIC -o bin/libiphlpapi.so stubs/Iphlpapi/iphlpapi.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <arpa/inet.h>
#include <net/if.h>

#define NO_ERROR 0
#define ERROR_NOT_FOUND 1168
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define MIB_IPNET_TYPE_DYNAMIC 3

/* MIB_IPNETROW: 24 bytes. */
typedef struct {
    uint32_t dwIndex;
    uint32_t dwPhysAddrLen;
    uint8_t bPhysAddr[8];
    uint32_t dwAddr; /* network byte order */
    uint32_t dwType;
} MIB_IPNETROW;

#define MAX_ROWS 256
static MIB_IPNETROW created[MAX_ROWS];
static int createdCount = 0;

/* Reads the host's table; returns the number of rows written (at most max). */
static int read_host_table(MIB_IPNETROW *rows, int max)
{
    FILE *f = fopen("/proc/net/arp", "r");
    char line[256], ip[64], hw[64], mask[64], dev[64];
    unsigned type, flags;
    int n = 0;
    if (!f) return 0;
    if (!fgets(line, sizeof line, f)) { fclose(f); return 0; } /* headline */
    while (n < max && fgets(line, sizeof line, f)) {
        unsigned m[6];
        struct in_addr a;
        if (sscanf(line, "%63s 0x%x 0x%x %63s %63s %63s", ip, &type, &flags, hw, mask, dev) != 6) continue;
        if (!(flags & 0x2) || inet_pton(AF_INET, ip, &a) != 1) continue; /* incomplete entry */
        if (sscanf(hw, "%x:%x:%x:%x:%x:%x", &m[0], &m[1], &m[2], &m[3], &m[4], &m[5]) != 6) continue;
        memset(&rows[n], 0, sizeof rows[n]);
        rows[n].dwIndex = if_nametoindex(dev);
        rows[n].dwPhysAddrLen = 6;
        for (int i = 0; i < 6; i++) rows[n].bPhysAddr[i] = (uint8_t)m[i];
        rows[n].dwAddr = a.s_addr;
        rows[n].dwType = MIB_IPNET_TYPE_DYNAMIC;
        n++;
    }
    fclose(f);
    return n;
}

/* Table layout: a 32-bit row count followed by the rows. */
int GetIpNetTable(void *table, uint32_t *size, int order)
{
    static MIB_IPNETROW rows[MAX_ROWS * 2];
    int n = read_host_table(rows, MAX_ROWS);
    (void)order;
    for (int i = 0; i < createdCount; i++) rows[n++] = created[i];
    uint32_t needed = 4 + (uint32_t)n * sizeof(MIB_IPNETROW);
    if (size == NULL) return ERROR_INVALID_PARAMETER;
    if (table == NULL || *size < needed) { *size = needed; return ERROR_INSUFFICIENT_BUFFER; }
    *(uint32_t *)table = (uint32_t)n;
    memcpy((char *)table + 4, rows, (size_t)n * sizeof(MIB_IPNETROW));
    *size = needed;
    return NO_ERROR;
}

static int find_created(const MIB_IPNETROW *row)
{
    for (int i = 0; i < createdCount; i++)
        if (created[i].dwIndex == row->dwIndex && created[i].dwAddr == row->dwAddr) return i;
    return -1;
}

int CreateIpNetEntry(const MIB_IPNETROW *row)
{
    if (row == NULL || row->dwPhysAddrLen > 8) return ERROR_INVALID_PARAMETER;
    int i = find_created(row);
    if (i < 0) {
        if (createdCount == MAX_ROWS) return ERROR_INSUFFICIENT_BUFFER;
        i = createdCount++;
    }
    created[i] = *row;
    return NO_ERROR;
}

int DeleteIpNetEntry(const MIB_IPNETROW *row)
{
    if (row == NULL) return ERROR_INVALID_PARAMETER;
    int i = find_created(row);
    if (i < 0) return ERROR_NOT_FOUND;
    created[i] = created[--createdCount];
    return NO_ERROR;
}
