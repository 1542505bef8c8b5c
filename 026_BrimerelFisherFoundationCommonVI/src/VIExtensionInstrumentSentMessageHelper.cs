/*
 * Holds the body format choice for instrument messages and a check that guesses JSON from a
 * string's trimmed outer brackets.
 */
namespace BrimerelFisher.Foundation.CommonVIExtensionMessages
{
    using System;

    public enum InstrumentSentMessageEncoding
    {
        XML,
        JSON,
    }

    static class VIExtensionInstrumentSentMessageHelper
    {
        /// <summary>
        /// For example, " [1] " gives true and "&lt;a/&gt;" gives false. A null string throws on
        /// Trim.
        /// </summary>
        public static bool CouldBeJson(this string inputOfJsonOrXml)
        {
            inputOfJsonOrXml = inputOfJsonOrXml.Trim();
            return (inputOfJsonOrXml.StartsWith("{") && inputOfJsonOrXml.EndsWith("}"))
                   || (inputOfJsonOrXml.StartsWith("[") && inputOfJsonOrXml.EndsWith("]"));
        }
    }
}
