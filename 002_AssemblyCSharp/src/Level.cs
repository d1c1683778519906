/*
 * Level IDs: Level1 to Level20 equal their own number (0x14 is 20), None is 0, Tutorial is 998 and
 * MemTest is 999.
 */
using UnityEngine;

public enum Level
{
	None = 0x0,
	Level1 = 0x1,
	Level2 = 0x2,
	Level3 = 0x3,
	Level4 = 0x4,
	Level5 = 0x5,
	Level6 = 0x6,
	Level7 = 0x7,
	Level8 = 0x8,
	Level9 = 0x9,
	Level10 = 0xa,
	Level11 = 0xb,
	Level12 = 0xc,
	Level13 = 0xd,
	Level14 = 0xe,
	Level15 = 0xf,
	Level16 = 0x10,
	Level17 = 0x11,
	Level18 = 0x12,
	Level19 = 0x13,
	Level20 = 0x14,
	Tutorial = 998,
	MemTest = 999
}
