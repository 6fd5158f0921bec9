/*
 * Serves 99 strings from one byte table. The static constructor allocates an empty cache, then
 * rewrites the table in place by XOR-ing each byte with its own index and 170. After that, each
 * PooledStringN accessor returns its cached slot, or on first use has Load decode a fixed byte
 * range as UTF-8 and store the result. The ranges are laid end to end and cover bytes 0 through
 * 1380 with no gaps and no overlaps. The CLR runs a static constructor before any static member is
 * used, so no accessor can read the table before it is rewritten. Nothing is evicted: once a slot
 * holds a string, later calls return it from the cache.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Text
{
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  internal class StringPool
  {
    /// <summary>
    /// Holds the scrambled table until the static constructor rewrites it in place. From then on it
    /// holds the UTF-8 bytes that Load slices by offset and byte count.
    /// </summary>
    internal static byte[] EncodedBytes;
    /// <summary>
    /// Has one slot per accessor, indices 0 to 98. A null slot means the string is not decoded yet,
    /// and the ?? in every accessor relies on that null to call Load.
    /// </summary>
    internal static string[] CachedStrings;

    /// <summary>
    /// Decodes count bytes starting at offset and memoizes the result in slot index. Count is
    /// measured in bytes, so a range with multi-byte UTF-8 sequences yields fewer characters than
    /// count. Concurrent first calls for the same slot may each decode and write it, and both store
    /// equal text.
    /// </summary>
    private static string Load(int index, int offset, int count)
    {
      string str = Encoding.UTF8.GetString(StringPool.EncodedBytes, offset, count);
      // Storing the string before returning it is what lets later calls take the ?? fast path;
      // without this line every call would decode again.
      StringPool.CachedStrings[index] = str;
      return str;
    }

    /// <summary>
    /// Slot 0 has a count of 0, so Load stores an empty but non-null string, and later calls return
    /// it from the cache. Its offset of 0 is shared with slot 1 but reads nothing.
    /// </summary>
    public static string PooledString0()
    {
      return StringPool.CachedStrings[0] ?? StringPool.Load(0, 0, 0);
    }

    /// <summary>
    /// Slot 1 is bytes 0–15 (16 bytes). The next range starts at 0 + 16 = 16.
    /// </summary>
    public static string PooledString1()
    {
      return StringPool.CachedStrings[1] ?? StringPool.Load(1, 0, 16);
    }

    /// <summary>
    /// Slot 2 is bytes 16–83 (68 bytes). 16 + 68 = 84 is where slot 3 begins.
    /// </summary>
    public static string PooledString2()
    {
      return StringPool.CachedStrings[2] ?? StringPool.Load(2, 16, 68);
    }

    /// <summary>
    /// Slot 3 is 9 bytes at offset 84, ending at byte 92, so slot 4 begins at 93.
    /// </summary>
    public static string PooledString3()
    {
      return StringPool.CachedStrings[3] ?? StringPool.Load(3, 84, 9);
    }

    /// <summary>
    /// Slot 4 is bytes 93–98 (6 bytes). 93 + 6 = 99 is the next offset.
    /// </summary>
    public static string PooledString4()
    {
      return StringPool.CachedStrings[4] ?? StringPool.Load(4, 93, 6);
    }

    /// <summary>
    /// Slot 5 is bytes 99–104 (6 bytes), ending just before slot 6 at 105.
    /// </summary>
    public static string PooledString5()
    {
      return StringPool.CachedStrings[5] ?? StringPool.Load(5, 99, 6);
    }

    /// <summary>
    /// Slot 6 is bytes 105–115 (11 bytes). 105 + 11 = 116 starts slot 7.
    /// </summary>
    public static string PooledString6()
    {
      return StringPool.CachedStrings[6] ?? StringPool.Load(6, 105, 11);
    }

    /// <summary>
    /// Slot 7 is bytes 116–129 (14 bytes). Changing this count without shifting later offsets would
    /// overlap slot 8 or leave bytes unread.
    /// </summary>
    public static string PooledString7()
    {
      return StringPool.CachedStrings[7] ?? StringPool.Load(7, 116, 14);
    }

    /// <summary>
    /// Slot 8 is bytes 130–133 (4 bytes). 130 + 4 = 134 is slot 9's offset.
    /// </summary>
    public static string PooledString8()
    {
      return StringPool.CachedStrings[8] ?? StringPool.Load(8, 130, 4);
    }

    /// <summary>
    /// Slot 9 is bytes 134–142 (9 bytes), ending before 143.
    /// </summary>
    public static string PooledString9()
    {
      return StringPool.CachedStrings[9] ?? StringPool.Load(9, 134, 9);
    }

    /// <summary>
    /// Slot 10 is bytes 143–158 (16 bytes). 143 + 16 = 159 starts slot 11.
    /// </summary>
    public static string PooledString10()
    {
      return StringPool.CachedStrings[10] ?? StringPool.Load(10, 143, 16);
    }

    /// <summary>
    /// Slot 11 is bytes 159–169 (11 bytes), leaving byte 170 for slot 12.
    /// </summary>
    public static string PooledString11()
    {
      return StringPool.CachedStrings[11] ?? StringPool.Load(11, 159, 11);
    }

    /// <summary>
    /// Slot 12 is the single byte 170. UTF-8 decodes one byte to one character only when that byte
    /// is below 0x80; otherwise the decoder emits a replacement character.
    /// </summary>
    public static string PooledString12()
    {
      return StringPool.CachedStrings[12] ?? StringPool.Load(12, 170, 1);
    }

    /// <summary>
    /// Slot 13 is bytes 171–188 (18 bytes). 171 + 18 = 189 is slot 14's offset.
    /// </summary>
    public static string PooledString13()
    {
      return StringPool.CachedStrings[13] ?? StringPool.Load(13, 171, 18);
    }

    /// <summary>
    /// Slot 14 is bytes 189–192 (4 bytes), ending before 193.
    /// </summary>
    public static string PooledString14()
    {
      return StringPool.CachedStrings[14] ?? StringPool.Load(14, 189, 4);
    }

    /// <summary>
    /// Slot 15 is bytes 193–209 (17 bytes). 193 + 17 = 210 starts slot 16.
    /// </summary>
    public static string PooledString15()
    {
      return StringPool.CachedStrings[15] ?? StringPool.Load(15, 193, 17);
    }

    /// <summary>
    /// Slot 16 is bytes 210–279, the largest range in the table at 70 bytes. 210 + 70 = 280.
    /// </summary>
    public static string PooledString16()
    {
      return StringPool.CachedStrings[16] ?? StringPool.Load(16, 210, 70);
    }

    /// <summary>
    /// Slot 17 is bytes 280–282 (3 bytes), ending before 283.
    /// </summary>
    public static string PooledString17()
    {
      return StringPool.CachedStrings[17] ?? StringPool.Load(17, 280, 3);
    }

    /// <summary>
    /// Slot 18 is the single byte 283, and the same one-byte UTF-8 rule as slot 12 applies.
    /// </summary>
    public static string PooledString18()
    {
      return StringPool.CachedStrings[18] ?? StringPool.Load(18, 283, 1);
    }

    /// <summary>
    /// Slot 19 is the single byte 284, directly after slot 18.
    /// </summary>
    public static string PooledString19()
    {
      return StringPool.CachedStrings[19] ?? StringPool.Load(19, 284, 1);
    }

    /// <summary>
    /// Slot 20 is bytes 285–291 (7 bytes). 285 + 7 = 292 starts slot 21.
    /// </summary>
    public static string PooledString20()
    {
      return StringPool.CachedStrings[20] ?? StringPool.Load(20, 285, 7);
    }

    /// <summary>
    /// Slot 21 is bytes 292–304 (13 bytes), ending before 305.
    /// </summary>
    public static string PooledString21()
    {
      return StringPool.CachedStrings[21] ?? StringPool.Load(21, 292, 13);
    }

    /// <summary>
    /// Slot 22 is bytes 305–327 (23 bytes). 305 + 23 = 328.
    /// </summary>
    public static string PooledString22()
    {
      return StringPool.CachedStrings[22] ?? StringPool.Load(22, 305, 23);
    }

    /// <summary>
    /// Slot 23 is bytes 328–348 (21 bytes), ending before slot 24 at 349.
    /// </summary>
    public static string PooledString23()
    {
      return StringPool.CachedStrings[23] ?? StringPool.Load(23, 328, 21);
    }

    /// <summary>
    /// Slot 24 is bytes 349–369 (21 bytes). 349 + 21 = 370.
    /// </summary>
    public static string PooledString24()
    {
      return StringPool.CachedStrings[24] ?? StringPool.Load(24, 349, 21);
    }

    /// <summary>
    /// Slot 25 is bytes 370–393 (24 bytes), ending before 394.
    /// </summary>
    public static string PooledString25()
    {
      return StringPool.CachedStrings[25] ?? StringPool.Load(25, 370, 24);
    }

    /// <summary>
    /// Slot 26 is bytes 394–419 (26 bytes). 394 + 26 = 420 starts slot 27.
    /// </summary>
    public static string PooledString26()
    {
      return StringPool.CachedStrings[26] ?? StringPool.Load(26, 394, 26);
    }

    /// <summary>
    /// Slot 27 is bytes 420–447 (28 bytes), ending before 448.
    /// </summary>
    public static string PooledString27()
    {
      return StringPool.CachedStrings[27] ?? StringPool.Load(27, 420, 28);
    }

    /// <summary>
    /// Slot 28 is bytes 448–473 (26 bytes). 448 + 26 = 474.
    /// </summary>
    public static string PooledString28()
    {
      return StringPool.CachedStrings[28] ?? StringPool.Load(28, 448, 26);
    }

    /// <summary>
    /// Slot 29 is bytes 474–475 (2 bytes), ending before 476.
    /// </summary>
    public static string PooledString29()
    {
      return StringPool.CachedStrings[29] ?? StringPool.Load(29, 474, 2);
    }

    /// <summary>
    /// Slot 30 is bytes 476–479 (4 bytes). 476 + 4 = 480 starts slot 31.
    /// </summary>
    public static string PooledString30()
    {
      return StringPool.CachedStrings[30] ?? StringPool.Load(30, 476, 4);
    }

    /// <summary>
    /// Slot 31 is bytes 480–498 (19 bytes), ending before 499.
    /// </summary>
    public static string PooledString31()
    {
      return StringPool.CachedStrings[31] ?? StringPool.Load(31, 480, 19);
    }

    /// <summary>
    /// Slot 32 is bytes 499–507 (9 bytes). 499 + 9 = 508.
    /// </summary>
    public static string PooledString32()
    {
      return StringPool.CachedStrings[32] ?? StringPool.Load(32, 499, 9);
    }

    /// <summary>
    /// Slot 33 is bytes 508–517 (10 bytes), ending before 518.
    /// </summary>
    public static string PooledString33()
    {
      return StringPool.CachedStrings[33] ?? StringPool.Load(33, 508, 10);
    }

    /// <summary>
    /// Slot 34 is bytes 518–523 (6 bytes). 518 + 6 = 524 starts slot 35.
    /// </summary>
    public static string PooledString34()
    {
      return StringPool.CachedStrings[34] ?? StringPool.Load(34, 518, 6);
    }

    /// <summary>
    /// Slot 35 is bytes 524–527 (4 bytes), ending before 528.
    /// </summary>
    public static string PooledString35()
    {
      return StringPool.CachedStrings[35] ?? StringPool.Load(35, 524, 4);
    }

    /// <summary>
    /// Slot 36 is bytes 528–534 (7 bytes). 528 + 7 = 535.
    /// </summary>
    public static string PooledString36()
    {
      return StringPool.CachedStrings[36] ?? StringPool.Load(36, 528, 7);
    }

    /// <summary>
    /// Slot 37 is bytes 535–569 (35 bytes), ending before 570.
    /// </summary>
    public static string PooledString37()
    {
      return StringPool.CachedStrings[37] ?? StringPool.Load(37, 535, 35);
    }

    /// <summary>
    /// Slot 38 is bytes 570–577 (8 bytes). 570 + 8 = 578.
    /// </summary>
    public static string PooledString38()
    {
      return StringPool.CachedStrings[38] ?? StringPool.Load(38, 570, 8);
    }

    /// <summary>
    /// Slot 39 is bytes 578–589 (12 bytes), ending before 590.
    /// </summary>
    public static string PooledString39()
    {
      return StringPool.CachedStrings[39] ?? StringPool.Load(39, 578, 12);
    }

    /// <summary>
    /// Slot 40 is bytes 590–605 (16 bytes). 590 + 16 = 606 starts slot 41.
    /// </summary>
    public static string PooledString40()
    {
      return StringPool.CachedStrings[40] ?? StringPool.Load(40, 590, 16);
    }

    /// <summary>
    /// Slot 41 is bytes 606–612 (7 bytes), ending before 613.
    /// </summary>
    public static string PooledString41()
    {
      return StringPool.CachedStrings[41] ?? StringPool.Load(41, 606, 7);
    }

    /// <summary>
    /// Slot 42 is bytes 613–624 (12 bytes). 613 + 12 = 625.
    /// </summary>
    public static string PooledString42()
    {
      return StringPool.CachedStrings[42] ?? StringPool.Load(42, 613, 12);
    }

    /// <summary>
    /// Slot 43 is bytes 625–636 (12 bytes), ending before 637.
    /// </summary>
    public static string PooledString43()
    {
      return StringPool.CachedStrings[43] ?? StringPool.Load(43, 625, 12);
    }

    /// <summary>
    /// Slot 44 is bytes 637–651 (15 bytes). 637 + 15 = 652.
    /// </summary>
    public static string PooledString44()
    {
      return StringPool.CachedStrings[44] ?? StringPool.Load(44, 637, 15);
    }

    /// <summary>
    /// Slot 45 is bytes 652–664 (13 bytes), ending before 665.
    /// </summary>
    public static string PooledString45()
    {
      return StringPool.CachedStrings[45] ?? StringPool.Load(45, 652, 13);
    }

    /// <summary>
    /// Slot 46 is bytes 665–679 (15 bytes). 665 + 15 = 680 starts slot 47.
    /// </summary>
    public static string PooledString46()
    {
      return StringPool.CachedStrings[46] ?? StringPool.Load(46, 665, 15);
    }

    /// <summary>
    /// Slot 47 is bytes 680–689 (10 bytes), ending before 690.
    /// </summary>
    public static string PooledString47()
    {
      return StringPool.CachedStrings[47] ?? StringPool.Load(47, 680, 10);
    }

    /// <summary>
    /// Slot 48 is the single byte 690, and the one-byte UTF-8 rule from slot 12 applies.
    /// </summary>
    public static string PooledString48()
    {
      return StringPool.CachedStrings[48] ?? StringPool.Load(48, 690, 1);
    }

    /// <summary>
    /// Slot 49 is bytes 691–697 (7 bytes). 691 + 7 = 698.
    /// </summary>
    public static string PooledString49()
    {
      return StringPool.CachedStrings[49] ?? StringPool.Load(49, 691, 7);
    }

    /// <summary>
    /// Slot 50 is bytes 698–714 (17 bytes), ending before 715.
    /// </summary>
    public static string PooledString50()
    {
      return StringPool.CachedStrings[50] ?? StringPool.Load(50, 698, 17);
    }

    /// <summary>
    /// Slot 51 is bytes 715–723 (9 bytes). 715 + 9 = 724.
    /// </summary>
    public static string PooledString51()
    {
      return StringPool.CachedStrings[51] ?? StringPool.Load(51, 715, 9);
    }

    /// <summary>
    /// Slot 52 is bytes 724–729 (6 bytes), ending before 730.
    /// </summary>
    public static string PooledString52()
    {
      return StringPool.CachedStrings[52] ?? StringPool.Load(52, 724, 6);
    }

    /// <summary>
    /// Slot 53 is bytes 730–739 (10 bytes). 730 + 10 = 740 starts slot 54.
    /// </summary>
    public static string PooledString53()
    {
      return StringPool.CachedStrings[53] ?? StringPool.Load(53, 730, 10);
    }

    /// <summary>
    /// Slot 54 is bytes 740–749 (10 bytes), ending before 750.
    /// </summary>
    public static string PooledString54()
    {
      return StringPool.CachedStrings[54] ?? StringPool.Load(54, 740, 10);
    }

    /// <summary>
    /// Slot 55 is bytes 750–754 (5 bytes). 750 + 5 = 755.
    /// </summary>
    public static string PooledString55()
    {
      return StringPool.CachedStrings[55] ?? StringPool.Load(55, 750, 5);
    }

    /// <summary>
    /// Slot 56 is bytes 755–763 (9 bytes), ending before 764.
    /// </summary>
    public static string PooledString56()
    {
      return StringPool.CachedStrings[56] ?? StringPool.Load(56, 755, 9);
    }

    /// <summary>
    /// Slot 57 is bytes 764–777 (14 bytes). 764 + 14 = 778.
    /// </summary>
    public static string PooledString57()
    {
      return StringPool.CachedStrings[57] ?? StringPool.Load(57, 764, 14);
    }

    /// <summary>
    /// Slot 58 is bytes 778–786 (9 bytes), ending before 787.
    /// </summary>
    public static string PooledString58()
    {
      return StringPool.CachedStrings[58] ?? StringPool.Load(58, 778, 9);
    }

    /// <summary>
    /// Slot 59 is bytes 787–796 (10 bytes). 787 + 10 = 797 starts slot 60.
    /// </summary>
    public static string PooledString59()
    {
      return StringPool.CachedStrings[59] ?? StringPool.Load(59, 787, 10);
    }

    /// <summary>
    /// Slot 60 is bytes 797–800 (4 bytes), ending before 801.
    /// </summary>
    public static string PooledString60()
    {
      return StringPool.CachedStrings[60] ?? StringPool.Load(60, 797, 4);
    }

    /// <summary>
    /// Slot 61 is bytes 801–804 (4 bytes). 801 + 4 = 805.
    /// </summary>
    public static string PooledString61()
    {
      return StringPool.CachedStrings[61] ?? StringPool.Load(61, 801, 4);
    }

    /// <summary>
    /// Slot 62 is bytes 805–833 (29 bytes), ending before 834.
    /// </summary>
    public static string PooledString62()
    {
      return StringPool.CachedStrings[62] ?? StringPool.Load(62, 805, 29);
    }

    /// <summary>
    /// Slot 63 is bytes 834–852 (19 bytes). 834 + 19 = 853.
    /// </summary>
    public static string PooledString63()
    {
      return StringPool.CachedStrings[63] ?? StringPool.Load(63, 834, 19);
    }

    /// <summary>
    /// Slot 64 is bytes 853–881 (29 bytes), ending before 882.
    /// </summary>
    public static string PooledString64()
    {
      return StringPool.CachedStrings[64] ?? StringPool.Load(64, 853, 29);
    }

    /// <summary>
    /// Slot 65 is bytes 882–914 (33 bytes). 882 + 33 = 915 starts slot 66.
    /// </summary>
    public static string PooledString65()
    {
      return StringPool.CachedStrings[65] ?? StringPool.Load(65, 882, 33);
    }

    /// <summary>
    /// Slot 66 is bytes 915–939 (25 bytes), ending before 940.
    /// </summary>
    public static string PooledString66()
    {
      return StringPool.CachedStrings[66] ?? StringPool.Load(66, 915, 25);
    }

    /// <summary>
    /// Slot 67 is bytes 940–961 (22 bytes). 940 + 22 = 962.
    /// </summary>
    public static string PooledString67()
    {
      return StringPool.CachedStrings[67] ?? StringPool.Load(67, 940, 22);
    }

    /// <summary>
    /// Slot 68 is bytes 962–982 (21 bytes), ending before 983.
    /// </summary>
    public static string PooledString68()
    {
      return StringPool.CachedStrings[68] ?? StringPool.Load(68, 962, 21);
    }

    /// <summary>
    /// Slot 69 is bytes 983–1014 (32 bytes). 983 + 32 = 1015.
    /// </summary>
    public static string PooledString69()
    {
      return StringPool.CachedStrings[69] ?? StringPool.Load(69, 983, 32);
    }

    /// <summary>
    /// Slot 70 is bytes 1015–1021 (7 bytes), ending before 1022.
    /// </summary>
    public static string PooledString70()
    {
      return StringPool.CachedStrings[70] ?? StringPool.Load(70, 1015, 7);
    }

    /// <summary>
    /// Slot 71 is bytes 1022–1037 (16 bytes). 1022 + 16 = 1038 starts slot 72.
    /// </summary>
    public static string PooledString71()
    {
      return StringPool.CachedStrings[71] ?? StringPool.Load(71, 1022, 16);
    }

    /// <summary>
    /// Slot 72 is bytes 1038–1057 (20 bytes), ending before 1058.
    /// </summary>
    public static string PooledString72()
    {
      return StringPool.CachedStrings[72] ?? StringPool.Load(72, 1038, 20);
    }

    /// <summary>
    /// Slot 73 is bytes 1058–1077 (20 bytes). 1058 + 20 = 1078.
    /// </summary>
    public static string PooledString73()
    {
      return StringPool.CachedStrings[73] ?? StringPool.Load(73, 1058, 20);
    }

    /// <summary>
    /// Slot 74 is bytes 1078–1085 (8 bytes), ending before 1086.
    /// </summary>
    public static string PooledString74()
    {
      return StringPool.CachedStrings[74] ?? StringPool.Load(74, 1078, 8);
    }

    /// <summary>
    /// Slot 75 is bytes 1086–1094 (9 bytes). 1086 + 9 = 1095.
    /// </summary>
    public static string PooledString75()
    {
      return StringPool.CachedStrings[75] ?? StringPool.Load(75, 1086, 9);
    }

    /// <summary>
    /// Slot 76 is bytes 1095–1116 (22 bytes), ending before 1117.
    /// </summary>
    public static string PooledString76()
    {
      return StringPool.CachedStrings[76] ?? StringPool.Load(76, 1095, 22);
    }

    /// <summary>
    /// Slot 77 is bytes 1117–1155 (39 bytes), the second largest range after slot 16. 1117 + 39 =
    /// 1156.
    /// </summary>
    public static string PooledString77()
    {
      return StringPool.CachedStrings[77] ?? StringPool.Load(77, 1117, 39);
    }

    /// <summary>
    /// Slot 78 is bytes 1156–1172 (17 bytes), ending before 1173.
    /// </summary>
    public static string PooledString78()
    {
      return StringPool.CachedStrings[78] ?? StringPool.Load(78, 1156, 17);
    }

    /// <summary>
    /// Slot 79 is bytes 1173–1178 (6 bytes). 1173 + 6 = 1179.
    /// </summary>
    public static string PooledString79()
    {
      return StringPool.CachedStrings[79] ?? StringPool.Load(79, 1173, 6);
    }

    /// <summary>
    /// Slot 80 is bytes 1179–1184 (6 bytes), ending before 1185.
    /// </summary>
    public static string PooledString80()
    {
      return StringPool.CachedStrings[80] ?? StringPool.Load(80, 1179, 6);
    }

    /// <summary>
    /// Slot 81 is bytes 1185–1211 (27 bytes). 1185 + 27 = 1212 starts slot 82.
    /// </summary>
    public static string PooledString81()
    {
      return StringPool.CachedStrings[81] ?? StringPool.Load(81, 1185, 27);
    }

    /// <summary>
    /// Slot 82 is bytes 1212–1223 (12 bytes), ending before 1224.
    /// </summary>
    public static string PooledString82()
    {
      return StringPool.CachedStrings[82] ?? StringPool.Load(82, 1212, 12);
    }

    /// <summary>
    /// Slot 83 is bytes 1224–1237 (14 bytes). 1224 + 14 = 1238.
    /// </summary>
    public static string PooledString83()
    {
      return StringPool.CachedStrings[83] ?? StringPool.Load(83, 1224, 14);
    }

    /// <summary>
    /// Slot 84 is bytes 1238–1247 (10 bytes), ending before 1248.
    /// </summary>
    public static string PooledString84()
    {
      return StringPool.CachedStrings[84] ?? StringPool.Load(84, 1238, 10);
    }

    /// <summary>
    /// Slot 85 is bytes 1248–1267 (20 bytes). 1248 + 20 = 1268.
    /// </summary>
    public static string PooledString85()
    {
      return StringPool.CachedStrings[85] ?? StringPool.Load(85, 1248, 20);
    }

    /// <summary>
    /// Slot 86 is bytes 1268–1289 (22 bytes), ending before 1290.
    /// </summary>
    public static string PooledString86()
    {
      return StringPool.CachedStrings[86] ?? StringPool.Load(86, 1268, 22);
    }

    /// <summary>
    /// Slot 87 is bytes 1290–1296 (7 bytes). 1290 + 7 = 1297 starts slot 88.
    /// </summary>
    public static string PooledString87()
    {
      return StringPool.CachedStrings[87] ?? StringPool.Load(87, 1290, 7);
    }

    /// <summary>
    /// Slot 88 is bytes 1297–1305 (9 bytes), ending before 1306.
    /// </summary>
    public static string PooledString88()
    {
      return StringPool.CachedStrings[88] ?? StringPool.Load(88, 1297, 9);
    }

    /// <summary>
    /// Slot 89 is bytes 1306–1310 (5 bytes). 1306 + 5 = 1311.
    /// </summary>
    public static string PooledString89()
    {
      return StringPool.CachedStrings[89] ?? StringPool.Load(89, 1306, 5);
    }

    /// <summary>
    /// Slot 90 is bytes 1311–1320 (10 bytes), ending before 1321.
    /// </summary>
    public static string PooledString90()
    {
      return StringPool.CachedStrings[90] ?? StringPool.Load(90, 1311, 10);
    }

    /// <summary>
    /// Slot 91 is bytes 1321–1325 (5 bytes). 1321 + 5 = 1326.
    /// </summary>
    public static string PooledString91()
    {
      return StringPool.CachedStrings[91] ?? StringPool.Load(91, 1321, 5);
    }

    /// <summary>
    /// Slot 92 is bytes 1326–1330 (5 bytes), ending before 1331.
    /// </summary>
    public static string PooledString92()
    {
      return StringPool.CachedStrings[92] ?? StringPool.Load(92, 1326, 5);
    }

    /// <summary>
    /// Slot 93 is bytes 1331–1336 (6 bytes). 1331 + 6 = 1337.
    /// </summary>
    public static string PooledString93()
    {
      return StringPool.CachedStrings[93] ?? StringPool.Load(93, 1331, 6);
    }

    /// <summary>
    /// Slot 94 is bytes 1337–1343 (7 bytes), ending before 1344.
    /// </summary>
    public static string PooledString94()
    {
      return StringPool.CachedStrings[94] ?? StringPool.Load(94, 1337, 7);
    }

    /// <summary>
    /// Slot 95 is bytes 1344–1347 (4 bytes). 1344 + 4 = 1348.
    /// </summary>
    public static string PooledString95()
    {
      return StringPool.CachedStrings[95] ?? StringPool.Load(95, 1344, 4);
    }

    /// <summary>
    /// Slot 96 is bytes 1348–1353 (6 bytes), ending before 1354.
    /// </summary>
    public static string PooledString96()
    {
      return StringPool.CachedStrings[96] ?? StringPool.Load(96, 1348, 6);
    }

    /// <summary>
    /// Slot 97 is bytes 1354–1359 (6 bytes). 1354 + 6 = 1360 starts the last slot.
    /// </summary>
    public static string PooledString97()
    {
      return StringPool.CachedStrings[97] ?? StringPool.Load(97, 1354, 6);
    }

    /// <summary>
    /// Slot 98 is bytes 1360–1380 (21 bytes), the final range. 1360 + 21 = 1381 equals the table
    /// length, so a longer count here would make GetString throw for reading past the end.
    /// </summary>
    public static string PooledString98()
    {
      return StringPool.CachedStrings[98] ?? StringPool.Load(98, 1360, 21);
    }

    /// <summary>
    /// Runs once, before the first access to any static member. It allocates the cache before
    /// rewriting the table, and both must finish before any accessor can call Load.
    /// </summary>
    static StringPool()
    {
      // Allocates 99 slots, one for each accessor from 0 to 98. The slots start null, so each
      // accessor's first call falls through to Load.
      StringPool.CachedStrings = new string[99];
      // Allocates 1381 bytes, exactly the total of all slot ranges; the last one, slot 98, ends at
      // 1360 + 21. Adding or removing bytes here requires the accessors' offsets and counts to
      // change with them.
      StringPool.EncodedBytes = new byte[1381]
      {
        (byte) 255,
        (byte) 197,
        (byte) 196,
        (byte) 198,
        (byte) 207,
        (byte) 203,
        (byte) 233,
        (byte) 219,
        (byte) 199,
        (byte) 209,
        (byte) 217,
        (byte) 213,
        (byte) 206,
        (byte) 206,
        (byte) 202,
        (byte) 194,
        (byte) 249,
        (byte) 129,
        (byte) 228,
        (byte) 237,
        (byte) 219,
        (byte) 222,
        (byte) 209,
        (byte) 254,
        (byte) 219,
        (byte) 199,
        (byte) 201,
        (byte) 237,
        (byte) 212,
        (byte) 194,
        (byte) 221,
        (byte) 217,
        (byte) 238,
        (byte) 202,
        (byte) 239,
        (byte) 236,
        (byte) 224,
        (byte) 251,
        (byte) 208,
        (byte) 250,
        (byte) 237,
        (byte) 241,
        (byte) 235,
        (byte) 221,
        (byte) 183,
        (byte) 229,
        (byte) 180,
        (byte) 182,
        (byte) 174,
        (byte) 249,
        (byte) 171,
        (byte) 255,
        (byte) 170,
        (byte) 175,
        (byte) 169,
        (byte) 169,
        (byte) 166,
        (byte) 246,
        (byte) 168,
        (byte) 242,
        (byte) 202,
        (byte) 211,
        (byte) 241,
        (byte) 227,
        (byte) 131,
        (byte) 136,
        (byte) 141,
        (byte) 199,
        (byte) 189,
        (byte) 134,
        (byte) 156,
        (byte) 177,
        (byte) 177,
        (byte) 138,
        (byte) 144,
        (byte) 165,
        (byte) 131,
        (byte) 145,
        (byte) 141,
        (byte) 134,
        (byte) 159,
        (byte) 213,
        (byte) 155,
        (byte) 138,
        (byte) 173,
        (byte) 170,
        (byte) 190,
        (byte) 174,
        (byte) 177,
        (byte) 161,
        (byte) 185,
        (byte) 179,
        (byte) 179,
        (byte) 185,
        (byte) 187,
        (byte) 161,
        (byte) 131,
        (byte) 141,
        (byte) 145,
        (byte) 128,
        (byte) 128,
        (byte) 153,
        (byte) 133,
        (byte) 153,
        (byte) 135,
        (byte) 128,
        (byte) 140,
        (byte) 136,
        (byte) 133,
        (byte) 140,
        (byte) 144,
        (byte) 138,
        (byte) 158,
        (byte) 146,
        (byte) 153,
        (byte) 149,
        (byte) 191,
        (byte) 177,
        (byte) 175,
        (byte) 170,
        (byte) 183,
        (byte) 161,
        (byte) 253,
        (byte) 176,
        (byte) 176,
        (byte) 163,
        (byte) 177,
        (byte) 167,
        (byte) 23,
        (byte) 27,
        (byte) 91,
        (byte) 64,
        (byte) 94,
        (byte) 21,
        (byte) 77,
        (byte) 67,
        (byte) 77,
        (byte) 77,
        (byte) 89,
        (byte) 76,
        (byte) 73,
        (byte) 82,
        (byte) 87,
        (byte) 118,
        (byte) 115,
        (byte) 107,
        (byte) 24,
        (byte) 80,
        (byte) 77,
        (byte) 31,
        (byte) 82,
        (byte) 82,
        (byte) 70,
        (byte) 19,
        (byte) 81,
        (byte) 93,
        (byte) 95,
        (byte) 65,
        (byte) 81,
        (byte) 102,
        (byte) 99,
        (byte) 123,
        (byte) 88,
        (byte) 123,
        (byte) 97,
        (byte) 121,
        (byte) 101,
        (byte) 105,
        (byte) 103,
        (byte) 113,
        (byte) 43,
        (byte) 82,
        (byte) 99,
        (byte) 117,
        (byte) 114,
        (byte) 96,
        (byte) 104,
        (byte) 59,
        (byte) 113,
        (byte) 106,
        (byte) 62,
        (byte) 114,
        (byte) 117,
        (byte) 110,
        (byte) 97,
        (byte) 122,
        (byte) 126,
        (byte) 118,
        (byte) 55,
        (byte) 99,
        (byte) 113,
        (byte) 102,
        (byte) 30,
        (byte) 44,
        (byte) 13,
        (byte) 29,
        (byte) 42,
        (byte) 10,
        (byte) 26,
        (byte) 4,
        (byte) 1,
        (byte) 6,
        (byte) 48,
        (byte) 19,
        (byte) 9,
        (byte) 1,
        (byte) 13,
        (byte) 9,
        (byte) 31,
        (byte) 8,
        (byte) 59,
        (byte) 67,
        (byte) 34,
        (byte) 43,
        (byte) 25,
        (byte) 28,
        (byte) 31,
        (byte) 48,
        (byte) 25,
        (byte) 5,
        (byte) 15,
        (byte) 43,
        (byte) 22,
        (byte) 0,
        (byte) 35,
        (byte) 39,
        (byte) 44,
        (byte) 8,
        (byte) 41,
        (byte) 42,
        (byte) 34,
        (byte) 57,
        (byte) 30,
        (byte) 52,
        (byte) 47,
        (byte) 51,
        (byte) 45,
        (byte) 27,
        (byte) 117,
        (byte) 39,
        (byte) 106,
        (byte) 104,
        (byte) 108,
        (byte) 59,
        (byte) 109,
        (byte) 57,
        (byte) 104,
        (byte) 109,
        (byte) 103,
        (byte) 103,
        (byte) 100,
        (byte) 52,
        (byte) 110,
        (byte) 52,
        (byte) 8,
        (byte) 17,
        (byte) 207,
        (byte) 221,
        (byte) 193,
        (byte) 202,
        (byte) 203,
        (byte) 129,
        byte.MaxValue,
        (byte) 196,
        (byte) 210,
        byte.MaxValue,
        (byte) 243,
        (byte) 200,
        (byte) 214,
        (byte) 247,
        (byte) 214,
        (byte) 202,
        (byte) 204,
        (byte) 210,
        (byte) 220,
        (byte) 220,
        (byte) 204,
        (byte) 145,
        (byte) 223,
        (byte) 206,
        (byte) 193,
        (byte) 218,
        (byte) 192,
        (byte) 139,
        (byte) 188,
        (byte) 135,
        (byte) 154,
        (byte) 133,
        (byte) 164,
        (byte) 187,
        (byte) 166,
        (byte) 185,
        (byte) 221,
        (byte) 198,
        (byte) 220,
        (byte) 173,
        (byte) 209,
        (byte) 236,
        (byte) 230,
        (byte) 245,
        (byte) 246,
        (byte) 239,
        (byte) 235,
        (byte) 235,
        byte.MaxValue,
        (byte) 200,
        (byte) 241,
        (byte) 233,
        (byte) 204,
        (byte) 250,
        (byte) 251,
        (byte) 244,
        (byte) 225,
        (byte) 231,
        (byte) 245,
        (byte) 227,
        (byte) 194,
        (byte) 254,
        (byte) 249,
        (byte) 240,
        (byte) 152,
        (byte) 162,
        (byte) 134,
        (byte) 157,
        (byte) 139,
        (byte) 136,
        (byte) 137,
        (byte) 159,
        (byte) 177,
        (byte) 138,
        (byte) 144,
        (byte) 164,
        (byte) 136,
        (byte) 134,
        (byte) 134,
        (byte) 137,
        (byte) 159,
        (byte) 169,
        (byte) 136,
        (byte) 150,
        (byte) 140,
        (byte) 139,
        (byte) 190,
        (byte) 146,
        (byte) 157,
        (byte) 159,
        (byte) 149,
        (byte) 144,
        (byte) 152,
        (byte) 164,
        (byte) 157,
        (byte) 133,
        (byte) 143,
        (byte) 165,
        (byte) 169,
        (byte) 171,
        (byte) 162,
        (byte) 170,
        (byte) 156,
        (byte) 191,
        (byte) 163,
        (byte) 160,
        (byte) 171,
        (byte) 131,
        (byte) 169,
        (byte) 168,
        (byte) 168,
        (byte) 160,
        (byte) 187,
        (byte) 181,
        (byte) 139,
        (byte) 176,
        (byte) 174,
        (byte) 154,
        (byte) 178,
        (byte) 188,
        (byte) 176,
        (byte) 191,
        (byte) 181,
        (byte) 226,
        (byte) 145,
        (byte) 167,
        (byte) 164,
        (byte) 129,
        (byte) 75,
        (byte) 76,
        (byte) 91,
        (byte) 107,
        (byte) 65,
        (byte) 64,
        (byte) 64,
        (byte) 72,
        (byte) 67,
        (byte) 77,
        (byte) 115,
        (byte) 72,
        (byte) 86,
        (byte) 98,
        (byte) 74,
        (byte) 68,
        (byte) 88,
        (byte) 87,
        (byte) 93,
        (byte) 124,
        (byte) 95,
        (byte) 77,
        (byte) 80,
        (byte) 68,
        (byte) 127,
        (byte) 86,
        (byte) 84,
        (byte) 88,
        (byte) 87,
        (byte) 117,
        (byte) 91,
        (byte) 90,
        (byte) 102,
        (byte) 110,
        (byte) 105,
        (byte) 103,
        (byte) 35,
        (byte) 34,
        (byte) 89,
        (byte) 99,
        (byte) 107,
        (byte) 114,
        (byte) 117,
        (byte) 100,
        (byte) 68,
        (byte) 117,
        (byte) 107,
        (byte) 100,
        (byte) 126,
        (byte) 76,
        (byte) 119,
        (byte) 107,
        (byte) 117,
        (byte) 108,
        (byte) 94,
        (byte) 114,
        (byte) 103,
        (byte) 125,
        (byte) 116,
        (byte) 112,
        (byte) 100,
        (byte) 110,
        (byte) 57,
        (byte) 56,
        (byte) 71,
        (byte) 70,
        (byte) 61,
        (byte) 7,
        (byte) 7,
        (byte) 30,
        (byte) 25,
        (byte) 8,
        (byte) 32,
        (byte) 17,
        (byte) 15,
        (byte) 0,
        (byte) 2,
        (byte) 48,
        (byte) 11,
        (byte) 23,
        (byte) 17,
        (byte) 8,
        (byte) 58,
        (byte) 22,
        (byte) 11,
        (byte) 17,
        (byte) 24,
        (byte) 28,
        (byte) 0,
        (byte) 10,
        (byte) 36,
        (byte) 30,
        (byte) 48,
        (byte) 5,
        (byte) 27,
        (byte) 24,
        (byte) 26,
        (byte) 102,
        (byte) 9,
        (byte) 58,
        (byte) 61,
        (byte) 42,
        (byte) 62,
        (byte) 57,
        (byte) 39,
        (byte) 39,
        (byte) 109,
        (byte) 8,
        (byte) 34,
        (byte) 34,
        (byte) 42,
        (byte) 49,
        (byte) 51,
        (byte) 47,
        (byte) 33,
        (byte) 26,
        (byte) 63,
        (byte) 51,
        (byte) 48,
        (byte) 112,
        (byte) 27,
        (byte) 61,
        (byte) 54,
        (byte) 62,
        (byte) 3,
        (byte) 36,
        (byte) 49,
        (byte) 39,
        (byte) 135,
        (byte) 234,
        (byte) 207,
        (byte) 204,
        (byte) 192,
        (byte) 219,
        byte.MaxValue,
        (byte) 200,
        (byte) 208,
        (byte) 213,
        (byte) 197,
        (byte) 211,
        (byte) 200,
        (byte) 198,
        (byte) 201,
        (byte) 192,
        (byte) 217,
        (byte) 212,
        (byte) 214,
        (byte) 205,
        (byte) 223,
        (byte) 220,
        (byte) 200,
        (byte) 149,
        (byte) 144,
        (byte) 155,
        (byte) 143,
        (byte) 141,
        (byte) 216,
        (byte) 214,
        (byte) 217,
        (byte) 208,
        (byte) 180,
        (byte) 165,
        (byte) 162,
        (byte) 182,
        (byte) 167,
        (byte) 173,
        (byte) 165,
        (byte) 178,
        (byte) 222,
        (byte) 191,
        (byte) 168,
        (byte) 190,
        (byte) 186,
        (byte) 228,
        (byte) 235,
        (byte) 235,
        (byte) 238,
        (byte) 250,
        (byte) 251,
        (byte) 237,
        (byte) 160,
        (byte) 177,
        (byte) 183,
        (byte) 180,
        (byte) 206,
        (byte) 173,
        (byte) 195,
        (byte) 216,
        (byte) 198,
        (byte) 173,
        (byte) 180,
        (byte) 238,
        (byte) 218,
        (byte) 150,
        (byte) 187,
        (byte) 128,
        (byte) 158,
        (byte) 186,
        (byte) 159,
        (byte) 136,
        (byte) 144,
        (byte) 162,
        (byte) 135,
        (byte) 132,
        (byte) 136,
        (byte) 147,
        (byte) 183,
        (byte) 140,
        (byte) 138,
        (byte) 175,
        (byte) 138,
        (byte) 152,
        (byte) 144,
        (byte) 140,
        (byte) 140,
        (byte) 146,
        (byte) 128,
        (byte) 135,
        (byte) 164,
        (byte) 136,
        (byte) 134,
        (byte) 146,
        (byte) 182,
        (byte) 153,
        (byte) 172,
        (byte) 158,
        (byte) 187,
        (byte) 172,
        (byte) 188,
        (byte) 156,
        (byte) 165,
        (byte) 189,
        (byte) 144,
        (byte) 183,
        (byte) 176,
        (byte) 146,
        (byte) 163,
        (byte) 164,
        (byte) 177,
        (byte) 183,
        (byte) 191,
        (byte) 136,
        (byte) 177,
        (byte) 169,
        (byte) 140,
        (byte) 171,
        (byte) 172,
        (byte) 158,
        (byte) 189,
        (byte) 183,
        (byte) 181,
        (byte) 178,
        (byte) 165,
        (byte) 132,
        (byte) 189,
        (byte) 165,
        (byte) 120,
        (byte) 95,
        (byte) 88,
        (byte) 121,
        (byte) 65,
        (byte) 93,
        (byte) 88,
        (byte) 126,
        (byte) 86,
        (byte) 66,
        (byte) 82,
        (byte) 85,
        (byte) 117,
        (byte) 78,
        (byte) 84,
        (byte) 119,
        (byte) 78,
        (byte) 75,
        (byte) 104,
        (byte) 86,
        (byte) 76,
        (byte) 75,
        (byte) 121,
        (byte) 83,
        (byte) 86,
        (byte) 97,
        (byte) 85,
        (byte) 92,
        (byte) 89,
        (byte) 65,
        (byte) 81,
        (byte) 97,
        (byte) 111,
        (byte) 103,
        (byte) 91,
        (byte) 124,
        (byte) 104,
        (byte) 105,
        (byte) 101,
        (byte) 117,
        (byte) 82,
        (byte) 106,
        (byte) 99,
        (byte) 106,
        (byte) 115,
        (byte) 119,
        (byte) 71,
        (byte) 106,
        (byte) 126,
        (byte) 126,
        (byte) 88,
        (byte) 90,
        (byte) 127,
        (byte) 115,
        (byte) 112,
        (byte) 48,
        (byte) 91,
        (byte) 87,
        (byte) 93,
        (byte) 116,
        (byte) 101,
        (byte) 100,
        (byte) 117,
        (byte) 114,
        (byte) 15,
        (byte) 24,
        (byte) 69,
        (byte) 62,
        (byte) 15,
        (byte) 6,
        (byte) 24,
        (byte) 4,
        (byte) 12,
        (byte) 4,
        (byte) 90,
        (byte) 19,
        (byte) 3,
        (byte) 4,
        (byte) 13,
        (byte) 21,
        (byte) 19,
        (byte) 30,
        (byte) 22,
        (byte) 13,
        (byte) 10,
        (byte) 13,
        (byte) 5,
        (byte) 20,
        (byte) 28,
        (byte) 20,
        (byte) 4,
        (byte) 20,
        (byte) 4,
        (byte) 26,
        (byte) 29,
        (byte) 27,
        (byte) 43,
        (byte) 63,
        (byte) 45,
        (byte) 45,
        (byte) 62,
        (byte) 61,
        (byte) 35,
        (byte) 46,
        (byte) 39,
        (byte) 38,
        (byte) 36,
        (byte) 40,
        (byte) 40,
        (byte) 32,
        (byte) 33,
        (byte) 36,
        (byte) 40,
        (byte) 55,
        (byte) 33,
        (byte) 58,
        (byte) 49,
        (byte) 49,
        (byte) 58,
        (byte) 52,
        (byte) 32,
        (byte) 62,
        (byte) 53,
        (byte) 53,
        (byte) 18,
        (byte) 56,
        (byte) 116,
        (byte) 27,
        (byte) 197,
        (byte) 223,
        (byte) 136,
        (byte) 237,
        (byte) 199,
        (byte) 220,
        (byte) 216,
        (byte) 216,
        (byte) 208,
        (byte) 193,
        (byte) 232,
        (byte) 206,
        (byte) 201,
        (byte) 204,
        (byte) 247,
        (byte) 209,
        (byte) 219,
        (byte) 207,
        (byte) 221,
        (byte) 246,
        (byte) 202,
        (byte) 215,
        (byte) 217,
        (byte) 207,
        (byte) 226,
        (byte) 210,
        (byte) 194,
        (byte) 197,
        (byte) 207,
        (byte) 195,
        (byte) 209,
        (byte) 217,
        (byte) 176,
        (byte) 238,
        (byte) 240,
        (byte) 253,
        (byte) 179,
        (byte) 220,
        (byte) 229,
        (byte) 253,
        (byte) 209,
        (byte) 230,
        (byte) 238,
        (byte) 229,
        (byte) 206,
        (byte) 232,
        (byte) 232,
        (byte) 225,
        (byte) 216,
        (byte) 254,
        (byte) 254,
        (byte) 246,
        (byte) 236,
        (byte) 250,
        (byte) 206,
        (byte) 248,
        (byte) 244,
        (byte) 246,
        (byte) 226,
        (byte) 211,
        (byte) 249,
        (byte) 248,
        (byte) 248,
        (byte) 240,
        (byte) 139,
        (byte) 133,
        (byte) 187,
        (byte) 128,
        (byte) 158,
        (byte) 191,
        (byte) 141,
        (byte) 158,
        (byte) 145,
        (byte) 173,
        (byte) 129,
        (byte) 140,
        (byte) 131,
        (byte) 148,
        (byte) 166,
        (byte) 138,
        (byte) 149,
        (byte) 151,
        (byte) 157,
        (byte) 152,
        (byte) 144,
        (byte) 172,
        (byte) 149,
        (byte) 141,
        (byte) 185,
        (byte) 150,
        (byte) 149,
        (byte) 129,
        (byte) 183,
        (byte) 155,
        (byte) 157,
        (byte) 131,
        (byte) 175,
        (byte) 130,
        (byte) 166,
        (byte) 189,
        (byte) 171,
        (byte) 189,
        (byte) 186,
        (byte) 172,
        (byte) 174,
        (byte) 142,
        (byte) 179,
        (byte) 136,
        (byte) 168,
        (byte) 179,
        (byte) 161,
        (byte) 162,
        (byte) 191,
        (byte) 169,
        (byte) 139,
        (byte) 176,
        (byte) 174,
        (byte) 138,
        (byte) 175,
        (byte) 184,
        (byte) 159,
        (byte) 178,
        (byte) 190,
        (byte) 176,
        (byte) 177,
        (byte) 178,
        (byte) 176,
        (byte) 151,
        (byte) 70,
        (byte) 66,
        (byte) 70,
        (byte) 77,
        (byte) 122,
        (byte) 93,
        (byte) 77,
        (byte) 67,
        (byte) 81,
        (byte) 69,
        (byte) 69,
        (byte) 83,
        (byte) 100,
        (byte) 72,
        (byte) 75,
        (byte) 73,
        (byte) 95,
        (byte) 90,
        (byte) 86,
        (byte) 106,
        (byte) 87,
        (byte) 79,
        (byte) 115,
        (byte) 95,
        (byte) 87,
        (byte) 74,
        (byte) 113,
        (byte) 95,
        (byte) 69,
        (byte) 64,
        (byte) 81,
        (byte) 71,
        (byte) 75,
        (byte) 109,
        (byte) 124,
        (byte) 108,
        (byte) 124,
        (byte) 77,
        (byte) 99,
        (byte) 98,
        (byte) 110,
        (byte) 102,
        (byte) 97,
        (byte) 111,
        (byte) 85,
        (byte) 110,
        (byte) 116,
        (byte) 85,
        (byte) 118,
        (byte) 122,
        (byte) 97,
        (byte) 75,
        (byte) 119,
        (byte) 113,
        (byte) 123,
        (byte) 127,
        (byte) 115,
        (byte) 112,
        (byte) 123,
        (byte) 83,
        (byte) 121,
        (byte) 120,
        (byte) 120,
        (byte) 112,
        (byte) 11,
        (byte) 5,
        (byte) 59,
        (byte) 0,
        (byte) 30,
        (byte) 63,
        (byte) 0,
        (byte) 12,
        (byte) 27,
        (byte) 49,
        (byte) 9,
        (byte) 15,
        (byte) 1,
        (byte) 14,
        (byte) 10,
        (byte) 2,
        (byte) 56,
        (byte) 20,
        (byte) 23,
        (byte) 21,
        (byte) 27,
        (byte) 30,
        (byte) 18,
        (byte) 46,
        (byte) 27,
        (byte) 3,
        (byte) 32,
        (byte) 3,
        (byte) 19,
        (byte) 17,
        (byte) 17,
        (byte) 7,
        (byte) 11,
        (byte) 56,
        (byte) 59,
        (byte) 44,
        (byte) 60,
        (byte) 59,
        (byte) 41,
        (byte) 41,
        (byte) 11,
        (byte) 39,
        (byte) 37,
        (byte) 47,
        (byte) 50,
        (byte) 46,
        (byte) 48,
        (byte) 60,
        (byte) 24,
        (byte) 52,
        (byte) 55,
        (byte) 53,
        (byte) 59,
        (byte) 62,
        (byte) 50,
        (byte) 8,
        (byte) 60,
        (byte) 56,
        (byte) 62,
        (byte) 62,
        (byte) 33,
        (byte) 57,
        (byte) 4,
        (byte) 57,
        (byte) 203,
        (byte) 210,
        (byte) 199,
        (byte) 220,
        (byte) 218,
        (byte) 143,
        (byte) 200,
        (byte) 200,
        (byte) 212,
        (byte) 202,
        (byte) 195,
        (byte) 196,
        (byte) 156,
        (byte) 135,
        (byte) 136,
        (byte) 133,
        (byte) 200,
        (byte) 222,
        (byte) 219,
        (byte) 214,
        (byte) 204,
        (byte) 219,
        (byte) 213,
        (byte) 211,
        (byte) 213,
        (byte) 147,
        (byte) 212,
        (byte) 212,
        (byte) 192,
        (byte) 222,
        (byte) 215,
        (byte) 208,
        (byte) 176,
        (byte) 171,
        (byte) 219,
        (byte) 236,
        (byte) 250,
        (byte) 250,
        (byte) 252,
        (byte) 204,
        (byte) 247,
        (byte) 231,
        (byte) 233,
        (byte) 238,
        (byte) 207,
        (byte) 233,
        (byte) 209,
        (byte) 236,
        (byte) 206,
        (byte) 243,
        (byte) 234,
        (byte) 252,
        byte.MaxValue,
        (byte) 251,
        byte.MaxValue,
        (byte) 251,
        (byte) 245,
        (byte) 169,
        (byte) 176,
        (byte) 234,
        (byte) 166,
        (byte) 234,
        (byte) 221,
        (byte) 251,
        (byte) 132,
        (byte) 142,
        (byte) 154,
        (byte) 165,
        (byte) 129,
        (byte) 142,
        (byte) 136,
        (byte) 161,
        (byte) 141,
        (byte) 130,
        (byte) 132,
        (byte) 132,
        (byte) 130,
        (byte) 199,
        (byte) 135,
        (byte) 138,
        (byte) 148,
        (byte) 157,
        (byte) 145,
        (byte) 158,
        (byte) 139,
        (byte) 141,
        (byte) 157,
        (byte) 137,
        (byte) 155,
        (byte) 156,
        (byte) 158,
        (byte) 203,
        (byte) 214,
        (byte) 188,
        (byte) 145,
        (byte) 144,
        (byte) 186,
        (byte) 235,
        (byte) 169,
        (byte) 165,
        (byte) 167,
        (byte) 185,
        (byte) 169,
        (byte) 237,
        (byte) 171,
        (byte) 176,
        (byte) 224,
        (byte) 181,
        (byte) 179,
        (byte) 181,
        (byte) 170,
        (byte) 160,
        (byte) 190,
        (byte) 251,
        (byte) 183,
        (byte) 191,
        (byte) 184,
        byte.MaxValue,
        (byte) 186,
        (byte) 178,
        (byte) 160,
        (byte) 243,
        (byte) 131,
        (byte) 152,
        (byte) 134,
        (byte) 247,
        (byte) 176,
        (byte) 176,
        (byte) 92,
        (byte) 66,
        (byte) 75,
        (byte) 76,
        (byte) 125,
        (byte) 70,
        (byte) 92,
        (byte) 13,
        (byte) 75,
        (byte) 80,
        (byte) 0,
        (byte) 79,
        (byte) 73,
        (byte) 83,
        (byte) 4,
        (byte) 73,
        (byte) 85,
        (byte) 90,
        (byte) 92,
        (byte) 92,
        (byte) 90,
        (byte) 91,
        (byte) 85,
        (byte) 92,
        (byte) 94,
        (byte) 92,
        (byte) 87,
        (byte) 112,
        (byte) 85,
        (byte) 84,
        (byte) 81,
        (byte) 69,
        (byte) 126,
        (byte) 106,
        (byte) 120,
        (byte) 121,
        (byte) 98,
        (byte) 102,
        (byte) 111,
        (byte) 108,
        (byte) 118,
        (byte) 106,
        (byte) 111,
        (byte) 111,
        (byte) 41,
        (byte) 99,
        (byte) 109,
        (byte) 100,
        (byte) 118,
        (byte) 116,
        (byte) 127,
        (byte) 52,
        (byte) 119,
        (byte) 113,
        (byte) 122,
        (byte) 114,
        (byte) 57,
        (byte) 107,
        (byte) 125,
        (byte) 125,
        (byte) 85,
        (byte) 120,
        (byte) 122,
        (byte) 97,
        (byte) 15,
        (byte) 5,
        (byte) 28,
        (byte) 68,
        (byte) 58,
        (byte) 22,
        (byte) 28,
        (byte) 8,
        (byte) 33,
        (byte) 12,
        (byte) 14,
        (byte) 21,
        (byte) 3,
        (byte) 9,
        (byte) 16,
        (byte) 72,
        (byte) 54,
        (byte) 30,
        (byte) 22,
        (byte) 30,
        (byte) 10,
        (byte) 23,
        (byte) 63,
        (byte) 18,
        (byte) 28,
        (byte) 7,
        (byte) 21,
        (byte) 31,
        (byte) 2,
        (byte) 90,
        (byte) 61,
        (byte) 49,
        (byte) 43,
        (byte) 59,
        (byte) 56,
        (byte) 37,
        (byte) 39,
        (byte) 44,
        (byte) 45,
        (byte) 57,
        (byte) 43,
        (byte) 44,
        (byte) 46,
        (byte) 110,
        (byte) 52,
        (byte) 43,
        (byte) 41,
        (byte) 44,
        (byte) 113,
        (byte) 35,
        (byte) 53,
        (byte) 53,
        (byte) 25,
        (byte) 58,
        (byte) 50,
        (byte) 56,
        (byte) 32,
        (byte) 50,
        (byte) 60,
        (byte) 21,
        (byte) 56,
        (byte) 36,
        (byte) 7,
        (byte) 48,
        (byte) 216,
        (byte) 221,
        (byte) 205,
        (byte) 219,
        (byte) 253,
        (byte) 219,
        (byte) 222,
        (byte) 196,
        (byte) 204,
        (byte) 196,
        (byte) 200,
        (byte) 213,
        (byte) 210,
        (byte) 215,
        (byte) 158,
        (byte) 138,
        (byte) 149,
        (byte) 232,
        (byte) 209,
        (byte) 201,
        (byte) 250,
        (byte) 209,
        (byte) 207,
        (byte) 238,
        (byte) 192,
        (byte) 197,
        (byte) 239,
        (byte) 194,
        (byte) 223,
        (byte) 199,
        (byte) 154,
        (byte) 234,
        (byte) 249,
        (byte) 226,
        (byte) 248,
        (byte) 167,
        (byte) 209,
        (byte) 250,
        (byte) 232,
        (byte) 253,
        (byte) 172,
        (byte) 220,
        (byte) 244,
        (byte) 226,
        (byte) 246,
        (byte) 169,
        (byte) 219,
        (byte) 241,
        (byte) 246,
        (byte) 232,
        (byte) 182,
        (byte) 198,
        (byte) 237,
        (byte) 246,
        (byte) 236,
        (byte) 238,
        (byte) 188,
        (byte) 215,
        (byte) 245,
        (byte) 242,
        (byte) 250,
        (byte) 254,
        (byte) 250,
        (byte) 240,
        (byte) 168,
        (byte) 158,
        (byte) 155,
        (byte) 144,
        (byte) 166,
        (byte) 142,
        (byte) 130,
        (byte) 138,
        (byte) 151,
        (byte) 147,
        (byte) 161,
        (byte) 143,
        (byte) 149,
        (byte) 144,
        (byte) 129,
        (byte) 151,
        (byte) 170,
        (byte) 146,
        (byte) 155,
        (byte) 146,
        (byte) 139,
        (byte) 143,
        (byte) 220,
        (byte) 158,
        (byte) 157,
        (byte) 151,
        (byte) 149,
        (byte) 209,
        (byte) 159,
        (byte) 132,
        (byte) 212,
        (byte) 144,
        (byte) 167,
        (byte) 187,
        (byte) 188,
        (byte) 176,
        (byte) 239
      };
      // XOR with the same value twice restores the input, so this loop, run once by the
      // constructor, turns the stored bytes into the ones Load decodes. XOR-ing the index gives
      // each position a different mask. For indices above 255, the cast to byte drops the bits
      // above the low eight of the int result.
      for (int index = 0; index < StringPool.EncodedBytes.Length; ++index)
        StringPool.EncodedBytes[index] = (byte) (StringPool.EncodedBytes[index] ^ index ^ 170);
    }
  }
}
