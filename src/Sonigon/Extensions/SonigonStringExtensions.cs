/*
 * Extension helpers that capitalise a string's first character and strip a repeated prefix or
 * suffix.
 */
using System;
using System.Linq;

namespace Sonigon.Extensions
{
    public static class SonigonStringExtensions
    {
        public static string CapitalizeFirstLetter(this string input)
        {
            switch (input)
            {
                case null: throw new ArgumentNullException(nameof(input));
                case "": throw new ArgumentException($"{nameof(input)} cannot be empty", nameof(input));
                default:
                    char first = input.First();
                    // ToUpper uses the current culture, and the rest of the string is kept
                    // unchanged.
                    return first.ToString().ToUpper() + input.Substring(1);
            }
        }

        public static string TrimStart(this string target, string trimString)
        {
            // An empty trimString would match without end, so target is returned unchanged.
            if (string.IsNullOrEmpty(trimString)) return target;

            string result = target;
            // Removes every repetition: "ababx".TrimStart("ab") gives "x". A null target throws at
            // StartsWith.
            while (result.StartsWith(trimString))
            {
                result = result.Substring(trimString.Length);
            }

            return result;
        }

        public static string TrimEnd(this string target, string trimString)
        {
            if (string.IsNullOrEmpty(trimString)) return target;

            string result = target;
            while (result.EndsWith(trimString))
            {
                result = result.Substring(0, result.Length - trimString.Length);
            }

            return result;
        }
    }
}
