/*
 * Parses a TextAsset's bytes as UTF-8 lines of key=value pairs into a dictionary. ReadLine
 * advances the shared mOffset cursor one line at a time and first skips control bytes below 32,
 * which covers blank lines and leading tabs. Read splits each line at its first '=' and trims both
 * sides. When a key appears more than once, the first value is kept and an error is logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

class TextAssetReader
{
    private byte[] mBuffer;

    private int mOffset;

    public TextAssetReader(TextAsset asset)
    {
        mBuffer = asset.bytes;
    }

    /// <summary>
    /// False when there is no buffer or the cursor has reached its end.
    /// </summary>
    private bool canRead
    {
        get
        {
            return mBuffer != null && mOffset < mBuffer.Length;
        }
    }

    private string ReadLine(byte[] buffer, int start, int count)
    {
        return Encoding.UTF8.GetString(buffer, start, count);
    }

    private string ReadLine()
    {
        int max = mBuffer.Length;

        while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;

        int end = mOffset;

        // Example with "a=1\nb" (max 5): the first pass stops after '\n' with end 4, giving count
        // 4-0-1=3, "a=1". The next pass reads 'b' to end 5, hits max, and bumps end to 6, so the
        // count 6-4-1=1 still gives "b".
        if (end < max)
        {
            while (true)
            {
                if (end < max)
                {
                    int ch = mBuffer[end++];
                    if (ch == '\n' || ch == '\r') break;
                }
                else
                {
                    ++end;
                    break;
                }
            }
            string line = ReadLine(mBuffer, mOffset, end - mOffset - 1);
            mOffset = end;
            return line;
        }

        // Only control bytes were left, so the cursor moves to the end and null signals that no
        // line remains.
        mOffset = max;
        return null;
    }

    public Dictionary<string,string> Read()
    {
        Dictionary<string, string> temp = new Dictionary<string, string>();
        char[] split = new char[] { '=' };
        while(canRead)
        {
            string line = ReadLine();
            if(line == null)
            {
                break;
            }
            else
            {
                // The count of 2 keeps later '=' in the value, so "k=a=b" gives "k" and "a=b".
                // Because empty parts are removed, "=v" and "k=" yield one word and are skipped.
                string[] words = line.Split(split, 2, System.StringSplitOptions.RemoveEmptyEntries);
                if(words.Length == 2)
                {
                    string key = words[0].Trim();
                    string value = words[1].Trim();
                    if(temp.ContainsKey(key))
                    {
                        Debug.LogError("the key is echo in local file!!! please check the key = " + key);
                    }
                    else
                    {
                        temp[key] = value;
                    }
                }
            }
        }
        return temp;
    }
}
