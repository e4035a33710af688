/*
 * Swaps straight double quotes for alternating guillemets so the text carries no double quote
 * characters, and can map them back. It also joins strings into items wrapped in a pair of marker
 * characters and splits them apart again. Items may nest, and only top-level items are split out.
 */
using System.Collections.Generic;

namespace Util
{

/// <summary>
/// StringUtil.
/// </summary>
public static class StringUtil
{
	public static readonly char OPEN_QUOTE = '«';
	public static readonly char CLOSE_QUOTE = '»';

    public static readonly char LIST_ITEM_START = '⌠';
    public static readonly char LIST_ITEM_END = '⌡';

	public static string ToXmlEmbeddable(this string aString)
    {
        bool isOpenQuote = true;
        char[] structuredString = aString.ToCharArray();
        for (int i = 0, n = aString.Length; i < n; i++)
        {
            char theChar = structuredString[i];

            if (theChar == '\"')
            {
                if (isOpenQuote)
                {
                    structuredString[i] = OPEN_QUOTE;
                }
                else
                {
                    structuredString[i] = CLOSE_QUOTE;
                }
                // Quotes alternate between open and close: say "hi" becomes say «hi». With an odd
                // count, the last quote stays «.
                isOpenQuote = !isOpenQuote;
            }
        }
        return new string(structuredString);
    }

    public static string FromXmlEmbeddable(this string aString)
    {
        int quoteCount = 0;
        char[] structuredString = aString.ToCharArray();
        for (int i = 0, n = aString.Length; i < n; i++)
        {
            char theChar = structuredString[i];

            if (theChar == OPEN_QUOTE)
            {
                // Only the outermost pair turns back into straight quotes; «a «b» c» becomes "a
                // «b» c".
                if (quoteCount == 0)
                {
                    structuredString[i] = '\"';
                }
                ++quoteCount;
            }
            else if (theChar == CLOSE_QUOTE)
            {
                --quoteCount;
                if (quoteCount == 0)
                {
                    structuredString[i] = '\"';
                }
            }
        }
        return new string(structuredString);
    }

    /**
     * Splits aListFormattedString into a list of its top-level items.
     */
    public static List<string> SplitIntoList(this string aListFormattedString)
    {
    	var splitStrings = new List<string>();
        int nestLevel = 0;
        int aLength = aListFormattedString.Length;
        int i = 0;
        // Starting at 1 skips the first item's opening marker, which assumes the string begins
        // with one.
        int listItemStart = 1;
        for (; i < aLength; ++i)
        {
            char theChar = aListFormattedString[i];

            if (theChar == LIST_ITEM_START)
            {
                ++nestLevel;
            }
            else if (theChar == LIST_ITEM_END)
            {
                --nestLevel;
                if (nestLevel == 0)
                {
                    // A nested item keeps its inner markers, so it can be split again.
                    string listItem = aListFormattedString.Substring(listItemStart, i - listItemStart);
                    splitStrings.Add(listItem);
                    // Adding 2 skips this closing marker and the next item's opening marker, so
                    // items must sit back to back. For ⌠a⌡⌠bc⌡, the items are Substring(1,1)="a"
                    // and then Substring(4,2)="bc".
                    listItemStart = i + 2;
                }
            }
        }
        return splitStrings;
    }

    /**
     * Takes a List of strings and merges them into a list-formatted string
	 * delimited with the LIST_ITEM_START and LIST_ITEM_END chars.
     */
    public static string MergeFromList(List<string> values)
    {
        // An empty list gives an empty string, which SplitIntoList turns back into an empty list.
        string result = "";
        int n = values.Count;
        for (int i = 0; i < n; ++i)
        {
            result += LIST_ITEM_START + values[i] + LIST_ITEM_END;
        }
        return result;
    }

}
}
