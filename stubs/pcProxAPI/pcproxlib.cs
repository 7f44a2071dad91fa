// Stand-in for pcproxlib, the pcProx RFID reader SDK's class (a device): one stand-in USB reader.
// The cards swiped on it are read from a plain text file, one card number a line in hexadecimal
// (for example 1A2B3C), each line removed from the file as it is read. The file is the one named by
// the environment variable PCPROX_CARDS, else pcprox_cards.txt beside this assembly.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

public static class pcproxlib
{
    private const short PRXDEVTYP_USB = 0;
    private static string _cardFile;
    private static short _devTypeSearch = PRXDEVTYP_USB;
    private static int _devCount;
    private static short _activeDevice = -1;

    // Finds the card file (the stand-in reader has no native library to locate).
    public static void setLibPath()
    {
        _cardFile = Environment.GetEnvironmentVariable("PCPROX_CARDS");
        if (string.IsNullOrEmpty(_cardFile))
            _cardFile = Path.Combine(Path.GetDirectoryName(typeof(pcproxlib).Assembly.Location), "pcprox_cards.txt");
    }

    public static void SetDevTypeSrch(short devType)
    {
        _devTypeSearch = devType;
    }

    // Returns 1 when a reader was found: the stand-in reader is found by a USB search.
    public static int usbConnect()
    {
        _devCount = _devTypeSearch == PRXDEVTYP_USB ? 1 : 0;
        return _devCount > 0 ? 1 : 0;
    }

    public static int GetDevCnt()
    {
        return _devCount;
    }

    // Returns 1 when the device of that index exists and is now the active one, else 0.
    public static int SetActDev(short device)
    {
        if (device < 0 || device >= _devCount)
            return 0;
        _activeDevice = device;
        return 1;
    }

    // Writes the next card's ID into the buffer (size bytes, least significant byte first, the
    // rest zero) and returns its length in bits; returns 0 when no card is waiting.
    public static int GetActiveID32(IntPtr buffer, int size)
    {
        if (_activeDevice < 0 || _activeDevice >= _devCount)
            return 0;
        string card = NextCard();
        if (card == null || card.Length == 0 || !card.All(Uri.IsHexDigit))
            return 0;
        byte[] id = new byte[size];
        int bytes = 0;
        for (int end = card.Length; end > 0 && bytes < size; end -= 2, bytes++)
            id[bytes] = Convert.ToByte(card.Substring(Math.Max(0, end - 2), end - Math.Max(0, end - 2)), 16);
        Marshal.Copy(id, 0, buffer, size);
        return bytes * 8;
    }

    // Takes the first non-blank line out of the card file; null when there is none, or when the
    // file is busy (it is tried again at the next poll).
    private static string NextCard()
    {
        if (_cardFile == null || !File.Exists(_cardFile))
            return null;
        try
        {
            string[] lines = File.ReadAllLines(_cardFile);
            int first = Array.FindIndex(lines, l => l.Trim().Length > 0);
            if (first < 0)
                return null;
            File.WriteAllLines(_cardFile, lines.Skip(first + 1));
            return lines[first].Trim();
        }
        catch (IOException)
        {
            return null;
        }
    }
}
