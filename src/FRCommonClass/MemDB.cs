/*
 * Addresses and fills a 64 KiB bit-addressable memory and moves values between it and config rows.
 * A MemAddress "2.3:10" names 10 bits starting at bit 2*8+3 = 19. Memory writes and reads them one
 * bit at a time, lowest first, so values need not align to bytes and bits outside the range keep
 * their state. Cfg2Mem and Mem2Cfg act on rows shaped "address,value".
 */
using System.Collections.Generic;
using System.IO;

namespace FRCommonClass.LittleDB.MemDB
{
    // "byte.bit:bits": BitLen bits from bit position byte*8+bit.
    public class MemAddress
    {
        public readonly int BitPos, BitLen;

        public MemAddress(string text)
        {
            string[] parts = text.Split('.', ':');
            // Fewer than three parts, or a part that is not an integer, throws.
            BitPos = int.Parse(parts[0]) * 8 + int.Parse(parts[1]);
            BitLen = int.Parse(parts[2]);
        }
    }

    // 64 KiB; bit n of a value sits at bit position BitPos+n, from the lowest bit of each byte.
    public class Memory
    {
        readonly byte[] bytes = new byte[65536];

        public void SetAlignmentOrBitLenValue(MemAddress addr, ulong value)
        {
            if (addr == null) return;
            for (int n = 0; n < addr.BitLen; n++)
            {
                int pos = addr.BitPos + n;
                byte mask = (byte)(1 << (pos & 7));
                // Position 19 lands in byte 19>>3 = 2 under mask 1<<(19&7) = 8.
                if ((value >> n & 1) != 0) bytes[pos >> 3] |= mask;
                else bytes[pos >> 3] &= (byte)~mask;
            }
        }

        public ulong GetAlignmentOrBitLenValue(MemAddress addr)
        {
            ulong value = 0;
            for (int n = 0; n < addr.BitLen; n++)
            {
                int pos = addr.BitPos + n;
                value |= (ulong)(bytes[pos >> 3] >> (pos & 7) & 1) << n;
            }
            return value;
        }
    }

    public static class MemAndCfgFileInteract
    {
        // Rows "address,value" go into memory; other rows are left alone.
        public static void Cfg2Mem(ConfigFile cfg, Memory mems)
        {
            foreach (string name in cfg.Names)
            {
                string[] parts = cfg[name].Split(',');
                // Any row with exactly one comma counts, so its value must parse as an unsigned
                // number or the call throws.
                if (parts.Length == 2) mems.SetAlignmentOrBitLenValue(new MemAddress(parts[0]), ulong.Parse(parts[1]));
            }
        }

        // Rows "address,value" take the value that memory holds at their address.
        public static void Mem2Cfg(ConfigFile cfg, Memory mems)
        {
            foreach (string name in cfg.Names)
            {
                string[] parts = cfg[name].Split(',');
                // Only the value is replaced; the address text stays as written.
                if (parts.Length == 2) cfg[name] = parts[0] + "," + mems.GetAlignmentOrBitLenValue(new MemAddress(parts[0]));
            }
        }

        public static List<DbBase> GetUIRefFromDir(string dir, bool bEncrypt)
        {
            // A missing folder gives null, not an empty list.
            if (!Directory.Exists(dir)) return null;
            List<DbBase> files = new List<DbBase>();
            foreach (string path in Directory.GetFiles(dir, "*.uiref", SearchOption.AllDirectories))
            {
                ConfigFile file = new ConfigFile();
                file.Open(path, bEncrypt);
                files.Add(file);
            }
            return files;
        }
    }
}
