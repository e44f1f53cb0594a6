/*
 * Reads the device power status through the native GetSystemPowerStatusEx2 call in coredll.dll. A
 * single static status object is passed to that call on every request and filled in place.
 * GetPowerStatus2 returns that same shared instance on success or null on failure, so a later call
 * overwrites the fields that an earlier caller still holds. getCurrentBatteryUsage reduces the
 * status to the size of the battery current and returns 0 when the read fails. Sequential layout
 * keeps the fields in declaration order, so their order and types decide the marshalled layout
 * that the native call fills.
 */
using System.Runtime.InteropServices;

namespace ZENLALIA.SystemUtils
{
	//-------------------------------------------------------------------------
	// Purpose: Power Class Management Wrapper
	//-------------------------------------------------------------------------
	public abstract class Current
	{
		//---------------------------------------------------------------------
		//---------------------------------------------------------------------
		[StructLayout(LayoutKind.Sequential)]
		public class SYSTEM_POWER_STATUS_EX2 {
			public byte ACLineStatus;
			public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;
            public uint BatteryVoltage;
            // Signed: negative while the battery discharges.
            public int BatteryCurrent;
            public int BatteryAverageCurrent;
            public uint BatteryAverageInterval;
            public uint BatterymAHourConsumed;
            public uint BatteryTemperature;
            public uint BackupBatteryVoltage;
            public byte BatteryChemistry;

            public SYSTEM_POWER_STATUS_EX2()
			{}
		}
		private static SYSTEM_POWER_STATUS_EX2 c_status = new SYSTEM_POWER_STATUS_EX2();
		/// <summary>
		/// The size is measured once from the marshalled class. It is passed as the buffer length
		/// and then compared with the value the call returns.
		/// </summary>
		private static uint POWER_STATUS_SIZE = (uint)Marshal.SizeOf(c_status);
		[DllImport("coredll.dll")]
		private static extern uint GetSystemPowerStatusEx2(
			SYSTEM_POWER_STATUS_EX2 lpSystemPowerStatus,
			uint dwLen,
			bool fUpdate);
		//---------------------------------------------------------------------
		// Method: GetPowerStatus2
		// Purpose: GetSystemPowerStatusEx2 
		//---------------------------------------------------------------------
		public static SYSTEM_POWER_STATUS_EX2 GetPowerStatus2()
		{
			uint chkVal = GetSystemPowerStatusEx2(c_status, POWER_STATUS_SIZE, true);
			// A read counts as successful only when the call reports exactly the full structure
			// size. Any other value, including 0, gives null.
			if (chkVal == POWER_STATUS_SIZE)
				return c_status;
			return null;
        }
        public static uint getCurrentBatteryUsage()
        {
            SYSTEM_POWER_STATUS_EX2 status = Current.GetPowerStatus2();
            // A failed read becomes a draw of 0 rather than an error. The form then records 0 mA
            // for that interval. A reading of -250 becomes 250.
            if (status == null)
                return 0;
            // The draw is the size of the current, whichever way it flows.
            return (uint)System.Math.Abs(status.BatteryCurrent);
        }
	}
}
