/*
 * Connects to nearby data-logger devices over Bluetooth LE, lists their stored files, downloads a
 * chosen file and sends recording schedules to them. Scan results go through onAdvScan into a
 * table keyed by address, which the UI reads through getDevices. A connection counts down the
 * expected read characteristics, subscribes to them one at a time, and then runs a per-operation
 * callback that sends a command. Replies come back as notifications tagged by their first four
 * ASCII bytes, and the handler for each tag moves the exchange forward or ends it by
 * disconnecting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Linq;

public class BluetoothManager : MonoBehaviour
{
    public static BluetoothManager Instance { get; private set; }

    [HideInInspector]
    public BluetoothDevice connected = null;

    private readonly float ANDROID_REFRESH_INTERVAL = 10f;
    private readonly string[] devicesFilter = new string[] { "DL-Mai", "DL-NTC" };
    private readonly string[] serviceUUID = new string[] { "0000FEE9-0000-1000-8000-00805F9B34FB" };
    private readonly string writeChar = "D44BC439-ABFD-45A2-B575-925416129600";
    private readonly string[] readChar = new string[] {
        "D44BC439-ABFD-45A2-B575-925416129601",
        "D44BC439-ABFD-45A2-B575-925416129602",
        "D44BC439-ABFD-45A2-B575-925416129603",
        "D44BC439-ABFD-45A2-B575-925416129604",
        "D44BC439-ABFD-45A2-B575-925416129605",
        "D44BC439-ABFD-45A2-B575-925416129606",
        "D44BC439-ABFD-45A2-B575-925416129607"
    };

    private Dictionary<string, BluetoothDevice> discoveredDevice = new Dictionary<string, BluetoothDevice>();
    private bool initialized = false;
    private Action postConnectedAction = null;
    private int readCharCount = 0;
    private DateTime t0, t1;
    private long itv;
    private BluetoothDevice[] schdList;
    private int schdCount = 0;

    // for testing env
    private readonly string[] fakeDataStr = new string[] { "A83M6EEAAMRBS+cDAA==", "BzMz60FmZtJBVRUDAA==", "CWZmzkGameVBWggDAA==", "CjMz30HNzKhBRVgDAA==", "AwAA3EHNzNRBM5EAAA==", "BmZm5kHNzMRBOhEDAA==", "B83M3EGamd1BO1YEAA==", "CAAA1EEzM+9BRBgGAA==" };
    private List<FileInfo> fileinfos = new List<FileInfo>();
    private List<byte> inData = new List<byte>();

    /// <summary>
    /// Test feed that calls onAdvScan for two dummy addresses every 0.2 s, each taking the next
    /// sample in turn. Wrapping i after each pass keeps the index inside the array.
    /// </summary>
    IEnumerator fakeData()
    {
        for (int i = 0; ; )
        {
            onAdvScan("addr:001", "DL-NTC_Dummy", -10, Convert.FromBase64String(fakeDataStr[++i % fakeDataStr.Length]));
            onAdvScan("addr:002", "DL-MainDummy", -20, Convert.FromBase64String(fakeDataStr[++i % fakeDataStr.Length]));
            i %= fakeDataStr.Length;
            yield return new WaitForSeconds(0.2f);
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
    }

    /// <summary>
    /// The initialized flag is set only in the success callback. If initialization fails, the next
    /// time the app regains focus it tries again.
    /// </summary>
    void initBLE()
    {
        BluetoothLEHardwareInterface.Initialize(true, false, () =>
        {
            initialized = true;
            BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(serviceUUID, null, onAdvScan, false, true, (byte)0xff);
            StartCoroutine(forceRestartScanning());
        }, (string errorMsg) =>
        {
            Debug.Log($"BLE init error : {errorMsg}");
        });
    }

    private void OnApplicationFocus(bool focused)
    {
        if (!initialized && focused)
            initBLE();
    }

    /// <summary>
    /// Every ANDROID_REFRESH_INTERVAL seconds (10), stops the scan and starts it again with the
    /// same filter and callback, for as long as the coroutine runs.
    /// </summary>
    private IEnumerator forceRestartScanning()
    {
        while (true)
        {
            yield return new WaitForSeconds(ANDROID_REFRESH_INTERVAL);
            BluetoothLEHardwareInterface.StopScan();
            BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(serviceUUID, null, onAdvScan, false, true, (byte)0xff);
        }
    }

    /// <summary>
    /// Skips any advertisement whose name does not contain one of the filter strings. A repeated
    /// address updates the existing entry in place, so each device is stored only once.
    /// </summary>
    void onAdvScan(string addr, string name, int rssi, byte[] data)
    {
        if (!devicesFilter.Any(str => name.Contains(str)))
            return;
        if (discoveredDevice.ContainsKey(addr))
            discoveredDevice[addr].update(rssi, data);
        else
            discoveredDevice.Add(addr, new BluetoothDevice(addr, name, rssi, data));
    }

    /// <summary>
    /// Returns only devices that are still alive, strongest signal first: for example, RSSI -10
    /// comes before -20.
    /// </summary>
    public List<BluetoothDevice> getDevices()
    {
        return discoveredDevice.Values.Where(v => v.Alive).OrderByDescending(device => device.RSSI).ToList();
    }

    public BluetoothDevice getDevice(string addr)
    {
        return discoveredDevice.ContainsKey(addr) ? discoveredDevice[addr] : null;
    }

    /// <summary>
    /// The characteristic callback counts down only the characteristics listed in readChar,
    /// compared without regard to case. When the last one is found, the count reaches zero and the
    /// subscription chain starts.
    /// </summary>
    public void connect(BluetoothDevice device, Action callback = null, Action<string> disCallback = null)
    {
        postConnectedAction = callback;
        BluetoothLEHardwareInterface.ConnectToPeripheral(device.Address, onDeviceConnected, null, (address, sUUID, cUUID) =>
        {
            if (readChar.Contains(cUUID, StringComparer.CurrentCultureIgnoreCase))
            {
                if (--readCharCount == 0)
                    subscribe();
            }
        }, disCallback);
    }

    public void disconnect()
    {
        BluetoothLEHardwareInterface.DisconnectAll();
        connected = null;
    }

    /// <summary>
    /// Sets the count of read characteristics still expected before any of them are reported.
    /// </summary>
    void onDeviceConnected(string address)
    {
        connected = discoveredDevice[address];
        readCharCount = readChar.Length;
    }

    /// <summary>
    /// Subscribes to readChar[readCharCount] and, when that succeeds, to the next one, so
    /// subscriptions happen strictly one after another. After the seventh, the count is reset and
    /// the operation callback sends its command.
    /// </summary>
    void subscribe()
    {
        BluetoothLEHardwareInterface.SubscribeCharacteristic(connected.Address, serviceUUID[0], readChar[readCharCount], (string a) =>
        {
            if (++readCharCount == readChar.Length)
            {
                readCharCount = 0;
                postConnectedAction.Invoke();
            }
            else
                subscribe();
        }, (string a, byte[] data) =>
        {
            // The first four bytes of each notification name the message, and the rest is its
            // payload.
            switch (Encoding.ASCII.GetString(data, 0, 4))
            {
                case "SLST": // List files complete
                    LoadingDialog.Hide(null);
                    // A null result closes the connection. Otherwise the result is sent to the
                    // device unchanged as a raw command.
                    FileListDialog.Show(connected.DisplayName, fileinfos.ToArray(), (r) =>
                    {
                        if (r == null) // select no file
                            disconnect();
                        else
                        {
                            LoadingDialog.Show();
                            writeCmdBs((byte[])r);
                        }
                    });
                    fileinfos.Clear();
                    break;
                case "FINF": // File info
                    // Reads the low three bytes of the little-endian Int32 at offset 8, then
                    // appends bytes 11–15 as two-digit numbers. For example, bytes 8–10 = 05 01 00
                    // give 261, and bytes 11–15 = 3,4,5,6,7 then give "2610304050607".
                    fileinfos.Add(new FileInfo(Util.Bytes2HexStr(data, string.Empty, 4, 12), (BitConverter.ToInt32(data, 8) & 0x00ffffff)
                        + $"{data[11]:d2}{data[12]:d2}{data[13]:d2}{data[14]:d2}{data[15]:d2}", BitConverter.ToInt32(data, 16)));
                    break;
                case "FDAT": // File data
                    // Adds only the payload, without the four-byte tag, and keeps adding until
                    // FEND arrives.
                    inData.AddRange(data.Skip(4));
                    break;
                case "FEND":
                    // Reads the collected payload as a text stream, then clears the buffer so the
                    // next download starts empty.
                    DataManager.Instance.readData(connected.DisplayName, new StreamReader(new MemoryStream(inData.ToArray())));
                    disconnect();
                    inData.Clear();
                    break;
                case "FDEL":
                    disconnect();
                    LoadingDialog.Hide(null);
                    break;
                case "ERRS":
                    Debug.Log($"Error occur: (Hex) {Util.Bytes2HexStr(data, " ", 4)}");
                    disconnect();
                    break;
                case "SYNC":
                    // The device answered SYNC, so the schedule stored by schedule(devices, …) is
                    // sent.
                    writeCmd("SCHD", t0, t1, itv);
                    break;
                case "SCHD":
                    disconnect();
                    break;
            }
        });
    }

    public void showFiles(BluetoothDevice device)
    {
        LoadingDialog.Show();
        connect(device, () => {
            writeCmd("SLST");
        });
    }

    /// <summary>
    /// Stores the times as UTC for the later SCHD command and restarts the device list from the
    /// first entry.
    /// </summary>
    public void schedule(BluetoothDevice[] devices, DateTime _t0, DateTime _t1, long _itv)
    {
        t0 = _t0.ToUniversalTime();
        t1 = _t1.ToUniversalTime();
        itv = _itv;
        schdList = devices;
        schdCount = 0;
        LoadingDialog.Show();
        schedule();
    }

    /// <summary>
    /// Handles one device per call. The callback given for disconnects calls this again, so the
    /// next device is reached only after the current one disconnects. The loading dialog closes
    /// once the list runs out.
    /// </summary>
    void schedule()
    {
        if (schdCount == schdList.Length)
            LoadingDialog.Hide(null);
        else
            connect(schdList[schdCount++], () => {
                writeCmd("SYNC", DateTime.Now.ToUniversalTime());
            }, (a) => {
                schedule();
            });
    }

    /// <summary>
    /// Writes to the device held in connected, so a connection must already be made.
    /// </summary>
    public void writeCmdBs(byte[] cmd)
    {
        BluetoothLEHardwareInterface.WriteCharacteristic(connected.Address, serviceUUID[0], writeChar, cmd, cmd.Length, false, null);
    }

    public void writeCmd(params object[] objs)
    {
        writeCmdBs(Util.composeCommand(objs));
    }
}
