/*
 * Computes a file's Tiger Tree Hash as unpadded Base32 text. GetTTH hashes each leaf of 1024 ×
 * BlockSize bytes through Tiger with prefix 0. It then hashes adjacent node pairs with prefix 1,
 * level by level, until one root remains for ToBase32. Any exception gives an empty string.
 */
namespace NSClassFile
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Org.BouncyCastle.Crypto.Digests;

    class TTH
    {
        //Возвращает контрольную сумму Tiger Tree Hash файла в Base32 или пустую строку при ошибке
        //BlockSize - размер листа дерева в КБ (1 - стандартный TTH)
        public static string GetTTH(string Filename, int BlockSize)
        {
            try
            {
                List<byte[]> Level = new List<byte[]>();
                byte[] Block = new byte[1024 * BlockSize];
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    int Read;
                    do
                    {
                        // One Read call may return fewer bytes than asked, so the inner loop keeps
                        // reading until the block is full or the stream ends.
                        Read = 0;
                        int Count;
                        while ((Read < Block.Length) && ((Count = fs.Read(Block, Read, Block.Length - Read)) > 0)) Read += Count;
                        // An empty file still yields one leaf, the hash of the prefix alone, while
                        // a length that is an exact multiple of the block adds no empty leaf; 1025
                        // bytes with BlockSize 1 give leaves of 1024 and 1 bytes.
                        if ((Read > 0) || (Level.Count == 0)) Level.Add(Tiger(0, Block, Read));
                    }
                    while (Read == Block.Length);
                }

                //Поднимаемся по дереву: пары узлов объединяются, непарный узел переходит выше как есть
                while (Level.Count > 1)
                {
                    List<byte[]> Upper = new List<byte[]>();
                    for (int i = 0; i < Level.Count; i += 2)
                    {
                        // An unpaired last node moves up unchanged, so three leaves become two
                        // nodes and then the root.
                        if (i + 1 == Level.Count)
                        {
                            Upper.Add(Level[i]);
                            continue;
                        }
                        byte[] Pair = new byte[Level[i].Length * 2];
                        Level[i].CopyTo(Pair, 0);
                        Level[i + 1].CopyTo(Pair, Level[i].Length);
                        Upper.Add(Tiger(1, Pair, Pair.Length));
                    }
                    Level = Upper;
                }
                return ToBase32(Level[0]);
            }
            catch
            {
                return "";
            }
        }

        //Возвращает хеш Tiger от префикса и данных
        private static byte[] Tiger(byte Prefix, byte[] Data, int Length)
        {
            TigerDigest Digest = new TigerDigest();
            Digest.Update(Prefix);
            Digest.BlockUpdate(Data, 0, Length);
            byte[] Result = new byte[Digest.GetDigestSize()];
            Digest.DoFinal(Result, 0);
            return Result;
        }

        //Кодирует байты в Base32 (верхний регистр, без дополнения)
        private static string ToBase32(byte[] Data)
        {
            const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            int Buffer = 0;
            int Bits = 0;
            foreach (byte b in Data)
            {
                // Bits that overflow the int are never read again, since at most 12 pending bits
                // are ever used.
                Buffer = (Buffer << 8) | b;
                Bits += 8;
                while (Bits >= 5)
                {
                    Bits -= 5;
                    Result.Append(Alphabet[(Buffer >> Bits) & 31]);
                }
            }
            // Leftover bits are zero-filled on the right into a final character: 24 digest bytes
            // are 192 bits, giving 38 full characters plus one.
            if (Bits > 0) Result.Append(Alphabet[(Buffer << (5 - Bits)) & 31]);
            return Result.ToString();
        }
    }
}
