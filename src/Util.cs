/*
 * Static helpers shared across the app: a write-once canvas scale, hex and byte conversion,
 * assembly of byte commands, child clearing, the saved-files folder with listing and deletion, the
 * comma separator, and mapping a header string to a SensorType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class Util
{
    //-------------------------------------------------------------------
    public static readonly float DEFAULT_SAMPLING_INTERVAL = 0.5f;
    public static readonly float DEFAULT_SAMPLING_DURATION = -1f;

    //-------------------------------------------------------------------
    private static readonly bool EnableLogging = true;

    //-------------------------------------------------------------------
    private static float _cs = -1f;
    /// <summary>
    /// Reads 1 until set; the first non-negative value assigned sticks, and any later assignment is
    /// ignored.
    /// </summary>
    public static float CanvasScale {
        get {
            return (_cs<0f ? 1f : _cs);
        }
        set {
            if (_cs < 0f) {
                _cs = value;
            }
        }
    }

    //-----------------------------------------------------------------------
    public static string Bytes2HexStr(byte[] bytes, string sep = "", int start = 0, int length = -1) {
        // A negative length means everything from start onward. Each byte becomes two uppercase
        // hex digits followed by sep, so {0x0A, 0xFF} with " " gives "0A FF ", with the separator
        // also after the last byte.
        if (length < 0) length = bytes.Length - start;
        string str = string.Empty;
        for (int i = 0; i < length; start++, i++) {
            str += bytes[start].ToString("X2");
            str += sep;
        }
        return str;
    }

    //-----------------------------------------------------------------------
    public static byte[] HexStr2Bytes(string s) {
        // Reads two characters at each even index, so "0AFF" gives {0x0A, 0xFF}; an odd length
        // makes the final Substring throw.
        return Enumerable.Range(0, s.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(s.Substring(x, 2), 16))
                 .ToArray();
    }

    //-----------------------------------------------------------------------
    public static byte[] composeCommand(params object[] objs) {
        // The first argument must be a string and becomes the command's uppercase ASCII bytes;
        // while the buffer is still empty, the next argument is taken as the command instead.
        byte[] buf = new byte[0];
        foreach (object obj in objs) {
            if (buf.Length == 0) {
                buf = Command2Bytes((string)obj);
                continue;
            }
            // Later arguments are appended: an int as 4 bytes and a long as 8 in BitConverter's
            // machine byte order, strings as hex, and DateTime through its UnixTimeStamp value;
            // other types are dropped. For ("ab", 1) on a little-endian machine the result is 41
            // 42 01 00 00 00.
            switch (Type.GetTypeCode(obj.GetType())) {
                case TypeCode.Int32:
                    buf = buf.Concat(BitConverter.GetBytes((int)obj)).ToArray();
                    break;
                case TypeCode.Int64:
                    buf = buf.Concat(BitConverter.GetBytes((long)obj)).ToArray();
                    break;
                case TypeCode.String:
                    buf = buf.Concat(HexStr2Bytes((string)obj)).ToArray();
                    break;
                case TypeCode.DateTime:
                    buf = buf.Concat(BitConverter.GetBytes(((DateTime)obj).UnixTimeStamp())).ToArray();
                    break;
				default:
					break;
			}
        }
        return buf;
    }

    //-----------------------------------------------------------------------
    public static byte[] Command2Bytes(string s) {
        return Encoding.ASCII.GetBytes(s.ToUpper());
    }

    //-----------------------------------------------------------------------
    public static void clearChild(Transform parent) {
        if (parent.childCount > 0) {
            foreach (Transform t in parent) {
                UnityEngine.Object.Destroy(t.gameObject);
            }
            // Detaching empties the parent at once, since Destroy completes only later in the
            // frame.
            parent.DetachChildren();
        }
    }

    //-----------------------------------------------------------------------
    private static string dataPath = Application.persistentDataPath + "/files";
    public static string DataPath {
        get {
            // Creates the folder on each access if it is missing, so callers can write straight
            // into it.
            DirectoryInfo folder = new DirectoryInfo(dataPath);
            if (!folder.Exists)
                folder.Create();

            return dataPath;
        }
    }

    //-------------------------------------------------------------------
    public static string[] GetSavedFiles() {
        List<string> lst = new List<string>();
        DirectoryInfo dir = new DirectoryInfo(DataPath);
        // Collects file names only, without the folder path.
        foreach (System.IO.FileInfo f in dir.GetFiles()) {
            lst.Add(f.Name);
        }
        return lst.ToArray();
    }

    //-------------------------------------------------------------------
    public static void delFile(string fname) {
        File.Delete(DataPath + "/" + fname);
    }

    //-------------------------------------------------------------------
    public static char Separater { get { return ','; } }
    public static string SeparaterStr { get { return ","; } }

    //-------------------------------------------------------------------
    public static SensorType getTypeFromTypeString(string typeString) {
        // Casts the string's position in HEADER_STRING to SensorType; a string not in the array
        // gives -1 cast to the enum.
        return (SensorType)Array.IndexOf(Extensions.HEADER_STRING, typeString);
    }
}
