/*
 * Stand-in for coredll.dll, the Windows CE kernel library: only KernelIoControl with
 * IOCTL_HAL_GET_DEVICEID, which LicenseManager.GetDeviceId calls for the install ID. Mono loads it
 * as libcoredll.so beside the executable. The device ID is made from this host's own machine ID,
 * the one systemd keeps in /etc/machine-id.
 */
#include <stdio.h>
#include <string.h>

#define IOCTL_HAL_GET_DEVICEID 0x01010054
#define HEADER_BYTES 20
#define PRESET_BYTES 10
#define PLATFORM_BYTES 6

static void put_int32(unsigned char *buffer, int offset, int value)
{
	memcpy(buffer + offset, &value, sizeof(value));
}

/*
 * Fills the output buffer as a DEVICE_ID: Int32 fields for the size, the preset ID's offset (byte 4)
 * and length, and the platform ID's offset (byte 12) and length (byte 16), then both IDs. Returns
 * TRUE and the bytes written, or FALSE when the call or the machine ID does not fit.
 */
int KernelIoControl(int ioControlCode, void *inputBuffer, int inputBufferSize,
	unsigned char *outputBuffer, int outputBufferSize, int *bytesReturned)
{
	int total = HEADER_BYTES + PRESET_BYTES + PLATFORM_BYTES;
	unsigned char machineId[PRESET_BYTES + PLATFORM_BYTES];
	unsigned int value;
	FILE *file;
	int i;

	if (ioControlCode != IOCTL_HAL_GET_DEVICEID || outputBuffer == NULL || outputBufferSize < total)
		return 0;
	file = fopen("/etc/machine-id", "r");
	if (file == NULL)
		return 0;
	for (i = 0; i < (int)sizeof(machineId); i++)
	{
		if (fscanf(file, "%2x", &value) != 1)
		{
			fclose(file);
			return 0;
		}
		machineId[i] = (unsigned char)value;
	}
	fclose(file);

	memset(outputBuffer, 0, total);
	put_int32(outputBuffer, 0, total);
	put_int32(outputBuffer, 4, HEADER_BYTES);
	put_int32(outputBuffer, 8, PRESET_BYTES);
	put_int32(outputBuffer, 12, HEADER_BYTES + PRESET_BYTES);
	put_int32(outputBuffer, 16, PLATFORM_BYTES);
	memcpy(outputBuffer + HEADER_BYTES, machineId, sizeof(machineId));
	if (bytesReturned != NULL)
		*bytesReturned = total;
	return 1;
}
