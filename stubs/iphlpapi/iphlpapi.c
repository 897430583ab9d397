/*
 * Stand-in for Windows' iphlpapi.dll, which can't be had here. Built into libiphlpapi.so, where
 * Mono finds it for DllImport("iphlpapi.dll"). SendARP answers from the kernel's ARP table
 * (/proc/net/arp) and fails for an address that is not in it; it sends no ARP request itself.
 */
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ERROR_INVALID_PARAMETER 87
#define ATF_COM 0x02 /* the entry holds a resolved hardware address */

uint32_t SendARP(uint32_t dest_ip, uint32_t src_ip, void *mac_addr, uint32_t *phys_addr_len)
{
    struct in_addr dest = { dest_ip };
    char wanted[INET_ADDRSTRLEN], line[256], ip[64], hw[64];
    unsigned int type, flags, b[6];
    uint32_t result = ERROR_BAD_NET_NAME;
    FILE *table;
    int i;

    (void)src_ip;
    if (mac_addr == NULL || phys_addr_len == NULL || *phys_addr_len < 6)
        return ERROR_INVALID_PARAMETER;
    inet_ntop(AF_INET, &dest, wanted, sizeof wanted);

    table = fopen("/proc/net/arp", "r");
    if (table == NULL)
        return ERROR_BAD_NET_NAME;
    /* The first line names the columns: IP address, HW type, Flags, HW address, Mask, Device. */
    fgets(line, sizeof line, table);
    while (result != NO_ERROR && fgets(line, sizeof line, table) != NULL) {
        if (sscanf(line, "%63s 0x%x 0x%x %63s", ip, &type, &flags, hw) != 4
            || strcmp(ip, wanted) != 0 || !(flags & ATF_COM)
            || sscanf(hw, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
            continue;
        for (i = 0; i < 6; i++)
            ((unsigned char *)mac_addr)[i] = (unsigned char)b[i];
        *phys_addr_len = 6;
        result = NO_ERROR;
    }
    fclose(table);
    return result;
}
