/*
 * Keeps one static reference to the live component, set in Awake and cleared in OnDestroy, so
 * Current is null before Awake or after destruction. It appends a random seven-digit check number
 * to a string after a semicolon, and derives a second number from that check number using the
 * public step fields.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class CryptoManager : MonoBehaviour
{
    private void Awake()
    {
        CryptoManager._current = this;
    }

    public static CryptoManager Current
    {
        get
        {
            return CryptoManager._current;
        }
    }

    public string GetEncryptedString(string stringToEncrypt, out int randomCheckNumber)
    {
        randomCheckNumber = this.GetRandomCheckNumber();
        string text = stringToEncrypt + ";" + randomCheckNumber;
        return text;
    }

    public int GetDecryptRandomCheckNumber(int randomCheckNumber)
    {
        int rnd = this.Step1(randomCheckNumber, 0);
        int result = this.Step2(randomCheckNumber, rnd, 0);
        return result;
    }

    private int GetRandomCheckNumber()
    {
        const int min = 1000000;
        const uint range = 9999999 - 1000000;
        // Largest multiple of range not above uint.MaxValue; redrawing values at or above it keeps
        // the modulo below unbiased.
        uint limit = uint.MaxValue - (uint.MaxValue % range);
        byte[] buffer = new byte[4];
        uint value;
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);
        }
        // Yields 1000000 through 9999998.
        return min + (int)(value % range);
    }

    private int Step1(int rnd, int count)
    {
        // Adds s1v s1c times, e.g. 100 with s1c 3 and s1v 5 gives 115.
        if (count < this.s1c)
        {
            rnd += this.s1v;
            return this.Step1(rnd, ++count);
        }
        return rnd;
    }

    private int Step2(int rnd, int rnd2, int count)
    {
        // Each pass adds rnd2/s2v1 using integer division, then raises rnd2 by s2v2.
        if (count < this.s2c)
        {
            rnd += rnd2 / this.s2v1;
            return this.Step2(rnd, rnd2 + this.s2v2, ++count);
        }
        return rnd;
    }

    private void OnDestroy()
    {
        CryptoManager._current = null;
    }

    public int s1c;

    public int s1v;

    public int s2c;

    public int s2v1;

    public int s2v2;

    private static CryptoManager _current = null;
}
