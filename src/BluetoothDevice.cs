/*
 * Tracks one advertising device. update stores its latest signal strength and payload along with
 * the time it was seen, and Alive holds for 20 s after that. Byte 0 of the payload is the battery
 * level; getData passes the rest to the sensor type. A probe is recognised by its name.
 */
using System.Linq;
using UnityEngine;

public class BluetoothDevice
{
    // advertised within this many seconds; scanning restarts every 10 s
    private const float ALIVE_TIME = 20f;

    public string Address { get; private set; }
    public string DisplayName { get; private set; }
    public int RSSI { get; private set; }
    public bool Alive => Time.realtimeSinceStartup - lastSeen < ALIVE_TIME;
    public bool IsProbe => DisplayName.Contains("DL-NTC");
    public bool HasData => !IsProbe;
    public int BatteryLevel => data[0];

    private byte[] data;
    private float lastSeen;

    public BluetoothDevice(string addr, string name, int rssi, byte[] data)
    {
        Address = addr;
        DisplayName = name;
        update(rssi, data);
    }

    public void update(int rssi, byte[] data)
    {
        RSSI = rssi;
        this.data = data;
        lastSeen = Time.realtimeSinceStartup;
    }

    // byte 0 battery, then the sensors' readings
    public SensorData getData(SensorType type)
    {
        return type.getSensorData(data.Skip(1).ToArray());
    }
}
