// Stand-in for the Bluetooth LE plug-in and the devices around the phone. Each subfolder of the folder
// named by BLE_DEVICES is a device: its name is the advertised name and the address; `adv` holds one
// advertisement a line in base64, `rssi` its signal (-60 without), `yyyyMMddHHmmss.txt` its logged files,
// `schedule` what SCHD wrote. Every callback comes on a later frame, through the receiver object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class BluetoothLEHardwareInterface
{
    const string service = "0000FEE9-0000-1000-8000-00805F9B34FB";
    static Queue<(int frame, Action action)> callbacks = new Queue<(int, Action)>();
    static Action<string, string, int, byte[]> onAdvertisement;
    static bool scanning;
    static Dictionary<string, Action<string>> connections = new Dictionary<string, Action<string>>();
    static Dictionary<string, Action<string, byte[]>> subscriptions = new Dictionary<string, Action<string, byte[]>>();

    class Receiver : MonoBehaviour
    {
        float nextAdvertisement;
        int turn;

        void Update()
        {
            while (callbacks.Count > 0 && callbacks.Peek().frame < Player.frameCount)
                callbacks.Dequeue().action();
            if (scanning && Time.time >= nextAdvertisement)
            {
                nextAdvertisement = Time.time + 0.2f;
                advertise(turn++);
            }
        }
    }

    static void post(Action action)
    {
        callbacks.Enqueue((Player.frameCount, action));
    }

    static string folder(string address)
    {
        return Path.Combine(Environment.GetEnvironmentVariable("BLE_DEVICES") ?? ".", address);
    }

    static void advertise(int turn)
    {
        string devices = Environment.GetEnvironmentVariable("BLE_DEVICES");
        if (devices == null || !Directory.Exists(devices))
            return;
        foreach (string dir in Directory.GetDirectories(devices))
        {
            string adv = Path.Combine(dir, "adv"), rssi = Path.Combine(dir, "rssi"), name = Path.GetFileName(dir);
            string[] lines = File.Exists(adv) ? File.ReadAllLines(adv).Where(l => l.Trim().Length > 0).ToArray() : new string[0];
            if (lines.Length == 0)
                continue;
            byte[] data = Convert.FromBase64String(lines[turn % lines.Length].Trim());
            int signal = File.Exists(rssi) ? int.Parse(File.ReadAllText(rssi).Trim()) : -60;
            post(() => onAdvertisement(name, name, signal, data));
        }
    }

    public static void Initialize(bool asCentral, bool asPeripheral, Action action, Action<string> errorAction)
    {
        new GameObject("BluetoothLEReceiver").AddComponent<Receiver>();
        post(action);
    }

    public static void ScanForPeripheralsWithServices(string[] serviceUUIDs, Action<string, string> action, Action<string, string, int, byte[]> actionAdvertisingInfo, bool rssiOnly, bool clearPeripheralList, byte recordType)
    {
        onAdvertisement = actionAdvertisingInfo;
        scanning = true;
    }

    public static void StopScan()
    {
        scanning = false;
    }

    public static void ConnectToPeripheral(string name, Action<string> connectAction, Action<string, string> serviceAction, Action<string, string, string> characteristicAction, Action<string> disconnectAction)
    {
        connections[name] = disconnectAction;
        post(() => connectAction(name));
        for (int i = 0; i < 8; i++)
        {
            string characteristic = "D44BC439-ABFD-45A2-B575-92541612960" + i;
            post(() => characteristicAction(name, service, characteristic));
        }
    }

    public static void SubscribeCharacteristic(string name, string service, string characteristic, Action<string> notificationAction, Action<string, byte[]> action)
    {
        if (!subscriptions.ContainsKey(name))
            subscriptions[name] = action;
        post(() => notificationAction(characteristic));
    }

    public static void DisconnectAll()
    {
        foreach (var c in connections.Where(c => c.Value != null))
            post(() => c.Value(c.Key));
        connections.Clear();
        subscriptions.Clear();
    }

    public static void WriteCharacteristic(string name, string service, string characteristic, byte[] data, int length, bool withResponse, Action<string> action)
    {
        string dir = folder(name), command = Encoding.ASCII.GetString(data, 0, 4);
        string[] files = Directory.GetFiles(dir, "*.txt").Where(f => Path.GetFileName(f).Length == 18).OrderBy(f => f).ToArray();
        List<byte[]> keys = files.Select((f, i) => fileKey(i, Path.GetFileNameWithoutExtension(f))).ToList();
        int k = keys.FindIndex(key => data.Skip(4).SequenceEqual(key));
        if (command == "SLST")
        {
            for (int i = 0; i < files.Length; i++)
                notify(name, "FINF", keys[i].Concat(BitConverter.GetBytes((int)new System.IO.FileInfo(files[i]).Length)));
            notify(name, "SLST");
        }
        else if (command == "FRAD" && k >= 0)
        {
            byte[] content = File.ReadAllBytes(files[k]);
            for (int i = 0; i < content.Length; i += 16)
                notify(name, "FDAT", content.Skip(i).Take(16));
            notify(name, "FEND");
        }
        else if (command == "FDEL" && k >= 0)
        {
            File.Delete(files[k]);
            notify(name, "FDEL");
        }
        else if (command == "SYNC")
            notify(name, "SYNC");
        else if (command == "SCHD")
        {
            File.WriteAllText(Path.Combine(dir, "schedule"), $"{BitConverter.ToInt32(data, 4)} {BitConverter.ToInt32(data, 8)} {BitConverter.ToInt64(data, 12)}");
            notify(name, "SCHD");
        }
        else
            notify(name, "ERRS", data.Take(16));
    }

    // int32 file number, 24-bit year, month, day, hour, minute, second
    static byte[] fileKey(int number, string time)
    {
        DateTime t = DateTime.ParseExact(time, "yyyyMMddHHmmss", null);
        return BitConverter.GetBytes(number).Concat(BitConverter.GetBytes(t.Year).Take(3))
            .Concat(new byte[] { (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)t.Second }).ToArray();
    }

    static void notify(string name, string answer, IEnumerable<byte> data = null)
    {
        byte[] packet = Encoding.ASCII.GetBytes(answer).Concat(data ?? new byte[0]).ToArray();
        Action<string, byte[]> action = subscriptions[name];
        post(() => action(name, packet));
    }
}
