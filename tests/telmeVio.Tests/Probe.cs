using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono crashes the test host when forms are made on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace telmeVio.Tests
{
	// Reads what the program keeps in private fields, and sets the reading that the stand-in for
	// coredll.dll (stubs/coredll.c) reports.
	internal static class Probe
	{
		public const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		private static readonly string batteryFile = Path.GetTempFileName();

		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, Any).GetValue(owner);
		}

		public static string Text(object owner, string label)
		{
			return Get<Label>(owner, label).Text;
		}

		// null removes the file, so the next query fails.
		public static void Battery(int? milliamps)
		{
			Environment.SetEnvironmentVariable("BATTERY_CURRENT_FILE", batteryFile);
			if (milliamps == null)
				File.Delete(batteryFile);
			else
				File.WriteAllText(batteryFile, milliamps.ToString());
		}
	}
}
