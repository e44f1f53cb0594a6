/*
 * Stand-in for the Windows CE device's coredll.dll: only the power query that
 * ZENLALIA.SystemUtils.Current calls. The battery current in mA, negative while
 * discharging as on the device, is read at every call from the text file that the
 * environment variable BATTERY_CURRENT_FILE names; every other field stays zero.
 * Build: cc -shared -fPIC -o stubs/libcoredll.so stubs/coredll.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Laid out as Current.SYSTEM_POWER_STATUS_EX2 (sequential, 32-bit DWORDs and LONGs). */
typedef struct {
	uint8_t ACLineStatus;
	uint8_t BatteryFlag;
	uint8_t BatteryLifePercent;
	uint8_t Reserved1;
	uint32_t BatteryLifeTime;
	uint32_t BatteryFullLifeTime;
	uint8_t Reserved2;
	uint8_t BackupBatteryFlag;
	uint8_t BackupBatteryLifePercent;
	uint8_t Reserved3;
	uint32_t BackupBatteryLifeTime;
	uint32_t BackupBatteryFullLifeTime;
	uint32_t BatteryVoltage;
	int32_t BatteryCurrent;
	int32_t BatteryAverageCurrent;
	uint32_t BatteryAverageInterval;
	uint32_t BatterymAHourConsumed;
	uint32_t BatteryTemperature;
	uint32_t BackupBatteryVoltage;
	uint8_t BatteryChemistry;
} SYSTEM_POWER_STATUS_EX2;

/* Returns the structure's size on success, 0 on failure. */
uint32_t GetSystemPowerStatusEx2(SYSTEM_POWER_STATUS_EX2 *status, uint32_t dwLen, int32_t fUpdate)
{
	const char *path = getenv("BATTERY_CURRENT_FILE");
	FILE *file;
	long current;
	int read;

	(void)fUpdate;
	if (dwLen < sizeof(*status) || path == NULL)
		return 0;
	file = fopen(path, "r");
	if (file == NULL)
		return 0;
	read = fscanf(file, "%ld", &current);
	fclose(file);
	if (read != 1)
		return 0;
	memset(status, 0, sizeof(*status));
	status->BatteryCurrent = (int32_t)current;
	return sizeof(*status);
}
