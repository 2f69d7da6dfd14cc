// Stand-in for the Bluetooth LE plug-in (BluetoothLEHardwareInterface and its row script
// ScannedItemScript). There is no radio: the host sets a beacon in range, and a running scan
// gets its advertisement once every frame.
using System;
using UnityEngine;

public static class BluetoothLEHardwareInterface
{
	// The host's beacon in range; null when there is none.
	public static int? BeaconRSSI;

	static Action<string, string, int, byte[]> scan;

	public static void Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
	{
		scan = null;
		Engine.Ticked += dt =>
		{
			if (scan != null && BeaconRSSI.HasValue) scan("00:11:22:33:44:55", "beacon", BeaconRSSI.Value, new byte[0]);
		};
		action();
	}

	public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> action, Action<string, string, int, byte[]> actionAdvertisingInfo, bool rssiOnly)
	{
		scan = actionAdvertisingInfo;
	}

	public static void StopScan()
	{
		scan = null;
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}
}

public class ScannedItemScript : MonoBehaviour
{
}
