/*
 * Turns any object into a JSON token tree and lays it out as indented text, with a chosen number
 * of spaces per level and optional quoting of property names. The shorter overloads fill in 4
 * spaces and quoted names, and every path goes through ToFormatJsonStr, which builds a list of
 * lines and joins them with the platform newline. The writer overloads then send that string to a
 * file or a TextWriter. FormatJToken dispatches on token type: FormatObj and FormatArr build
 * bracketed lines at zero indent, FormatProp puts the name in front of its value's first line, and
 * AdjustIndent shifts a finished list right by whole levels, so nesting depth becomes indentation.
 * String values whose text parses as a JSON object or array are expanded into multi-line text
 * inside the quotes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Newtonsoft.Json.Format
{
    public static class JsonFormatExtensions
    {
        /// <summary>
        /// The shorter overloads here and below differ only in the defaults they fill in: 4 spaces
        /// per level and quoted property names.
        /// </summary>
        public static string ToFormatJsonStr(this Object obj)
        {
            return ToFormatJsonStr(obj, 4, true);
        }

        public static string ToFormatJsonStr(this Object obj, bool nameWithQuot)
        {
            return ToFormatJsonStr(obj, 4, nameWithQuot);
        }

        public static string ToFormatJsonStr(this Object obj, int indentCharLength)
        {
            return ToFormatJsonStr(obj, indentCharLength, true);
        }

        /// <summary>
        /// Lines are joined only at the end, so the text has no trailing newline. Example: with
        /// indentCharLength 2 and nameWithQuot false, new { a = 1 } becomes the lines "{", "  a:
        /// 1", "}".
        /// </summary>
        public static string ToFormatJsonStr(this Object obj, int indentCharLength, bool nameWithQuot)
        {
            JToken jTk = JToken.FromObject(obj);

            List<string> tmp = FormatJToken(jTk, 0, indentCharLength, nameWithQuot);

            return string.Join(Environment.NewLine, tmp.ToArray());
        }

        public static void ToFormatJson(this Object obj, string path)
        {
            ToFormatJson(obj, path, 4, true);
        }

        public static void ToFormatJson(this Object obj, string path, bool nameWithQuot)
        {
            ToFormatJson(obj, path, 4, nameWithQuot);
        }

        public static void ToFormatJson(this Object obj, string path, int indentCharLength)
        {
            ToFormatJson(obj, path, indentCharLength, true);
        }

        public static void ToFormatJson(this Object obj, string path, int indentCharLength, bool nameWithQuot)
        {
            string jsonStr = ToFormatJsonStr(obj, indentCharLength, nameWithQuot);
            // StreamWriter(path) creates or overwrites the file, with UTF-8 as its default
            // encoding. The using block flushes and closes it even if Write throws.
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.Write(jsonStr);
            }
        }

        public static void ToFormatJson(this Object obj, TextWriter textWriter)
        {
            ToFormatJson(obj, textWriter, 4, true);
        }

        public static void ToFormatJson(this Object obj, TextWriter textWriter, bool nameWithQuot)
        {
            ToFormatJson(obj, textWriter, 4, nameWithQuot);
        }

        public static void ToFormatJson(this Object obj, TextWriter textWriter, int indentCharLength)
        {
            ToFormatJson(obj, textWriter, indentCharLength, true);
        }

        /// <summary>
        /// The writer is neither flushed nor closed here, so the caller keeps ownership of it.
        /// </summary>
        public static void ToFormatJson(this Object obj, TextWriter textWriter, int indentCharLength, bool nameWithQuot)
        {
            string jsonStr = ToFormatJsonStr(obj, indentCharLength, nameWithQuot);
            textWriter.Write(jsonStr);
        }

        #region Help Functions

        /// <summary>
        /// Returns lines without terminators. currentIndent counts levels, not characters.
        /// </summary>
        private static List<string> FormatJToken(JToken jTk, int currentIndent, int indentCharLength, bool nameWithQuot)
        {
            List<string> tmp = new List<string>();
            switch (jTk.Type)
            {
                case JTokenType.Object:
                    tmp = FormatObj(jTk, indentCharLength, nameWithQuot);
                    AdjustIndent(currentIndent, tmp, indentCharLength);
                    break;
                case JTokenType.Array:
                    tmp = FormatArr(jTk, indentCharLength, nameWithQuot);
                    AdjustIndent(currentIndent, tmp, indentCharLength);
                    break;
                case JTokenType.Property:
                    tmp = FormatProp(jTk, indentCharLength, nameWithQuot);
                    // FormatObj passes level 0 for each property, so this extra level is what
                    // places properties one step inside their braces.
                    AdjustIndent(currentIndent + 1, tmp, indentCharLength);
                    break;
                case JTokenType.Raw:
                case JTokenType.Constructor:
                case JTokenType.Comment:
                case JTokenType.Null:
                case JTokenType.Undefined:
                case JTokenType.Date:
                case JTokenType.Guid:
                case JTokenType.Uri:
                case JTokenType.TimeSpan:
                case JTokenType.Bytes:
                case JTokenType.Boolean:
                case JTokenType.Float:
                case JTokenType.Integer:
                case JTokenType.None:
                    // These token types are written as one compact line by CreateJValueStr, with
                    // no multi-line expansion.
                    tmp.Add(string.Format("{0}{1}", CreateIndent(currentIndent, indentCharLength),
                        CreateJValueStr(jTk)));
                    break;
                case JTokenType.String:
                    string strInSt = "";
                    try
                    {
                        // ToString on a string value gives its text without JSON quotes, so Parse
                        // sees the content itself. "{\"x\":1}" becomes an object and is expanded.
                        // "5" parses as an integer and takes the else branch, which keeps the
                        // original quoted string.
                        JToken jTkInSt = JToken.Parse(jTk.ToString());
                        if (jTkInSt.Type == JTokenType.Object || jTkInSt.Type == JTokenType.Array)
                        {
                            List<string> tmpInSt = FormatJToken(jTkInSt, 0, indentCharLength, nameWithQuot);
                            strInSt = string.Join(Environment.NewLine, tmpInSt.Select(item => CreateIndent(currentIndent + 1, indentCharLength) + item).ToArray());
                            // Each embedded line was given one indent level past the host line.
                            // TrimStart then strips that indent from the first line only, because
                            // the first line sits after the opening quote or property name. Inner
                            // backslashes and quotes are escaped, but the embedded line breaks stay
                            // as real line breaks.
                            strInSt = "\"" + strInSt.TrimStart().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                        }
                        else
                        {
                            strInSt = CreateJValueStr(jTk);
                        }
                    }
                    catch (Exception)
                    {
                        // Text that is not valid JSON makes Parse throw, so it is written as an
                        // ordinary JSON string.
                        strInSt = CreateJValueStr(jTk);
                    }

                    tmp.Add(string.Format("{0}{1}", CreateIndent(currentIndent, indentCharLength),
                        strInSt));
                    break;
            }

            return tmp;
        }

        /// <summary>
        /// Prefixes every line with the given number of levels, updating the list in place so the
        /// caller's reference stays valid. A line that contains embedded line breaks gets the
        /// prefix only at its start.
        /// </summary>
        private static void AdjustIndent(int currentIndent, List<string> tmp, int indentCharLength)
        {
            List<string> resultTemp = new List<string>();
            resultTemp.AddRange(tmp.Select(item =>
                CreateIndent(currentIndent, indentCharLength) + item));
            tmp.Clear();
            tmp.AddRange(resultTemp);
        }

        private static List<string> FormatProp(JToken jTk, int indentCharLength, bool nameWithQuot)
        {
            JProperty jPro = jTk as JProperty;

            // The value is laid out at level zero. The name is prepended next, and FormatJToken
            // then shifts the whole result one level.
            List<string> valueTmp = FormatJToken(jPro.Value, 0, indentCharLength, nameWithQuot);

            string quot = nameWithQuot ? "\"" : "";
            // The name is prepended to the value's first line, so a nested object's "{" stays on
            // the name's line. With nameWithQuot false the name is written bare. The name is
            // escaped as in a JSON string either way.
            string name = JsonConvert.ToString(jPro.Name);
            // Example: name a"b gives "a\"b" from JsonConvert.ToString, Substring removes the
            // outer quotes, and with nameWithQuot the line starts "a\"b": . This line relies on
            // the value producing at least one line.
            valueTmp[0] = string.Format("{0}{1}{0}: ", quot, name.Substring(1, name.Length - 2)) + valueTmp[0];

            return valueTmp;
        }

        /// <summary>
        /// Items are formatted at level 1, one step inside the brackets; the caller's AdjustIndent
        /// then adds the array's own depth. An empty array gives "[" and "]" on two lines.
        /// </summary>
        private static List<string> FormatArr(JToken jTk, int indentCharLength, bool nameWithQuot)
        {
            List<string> tmp = new List<string>();

            JArray jArr = jTk as JArray;

            tmp.Add("[");

            List<JToken> jTkLst = jArr.ToList();
            List<string> innerTmp = new List<string>();
            for (int i = 0; i < jTkLst.Count; i++)
            {
                JToken item = jTkLst[i];
                innerTmp.AddRange(FormatJToken(item, 1, indentCharLength, nameWithQuot));

                // The comma goes after the last line of every item except the final one, so a
                // multi-line item gets it after its closing bracket. Example: [1,2] with 4 spaces
                // gives "[", "    1,", "    2", "]".
                if (i < jTkLst.Count - 1)
                {
                    innerTmp[innerTmp.Count - 1] = innerTmp[innerTmp.Count - 1] + ",";
                }
            }

            tmp.AddRange(innerTmp);

            tmp.Add("]");

            return tmp;
        }

        /// <summary>
        /// Works like FormatArr but walks properties in the order JObject.Properties returns them.
        /// An empty object gives "{" and "}".
        /// </summary>
        private static List<string> FormatObj(JToken jTk, int indentCharLength, bool nameWithQuot)
        {
            List<string> tmp = new List<string>();

            JObject jObj = jTk as JObject;

            tmp.Add("{");

            List<JProperty> propLst = jObj.Properties().ToList();
            List<string> innerTmp = new List<string>();
            for (int i = 0; i < propLst.Count; i++)
            {
                JProperty kv = propLst[i];

                // Level 0 is passed because the Property case in FormatJToken already adds the one
                // level these lines need.
                innerTmp.AddRange(FormatJToken(kv, 0, indentCharLength, nameWithQuot));

                if (i < propLst.Count - 1)
                {
                    innerTmp[innerTmp.Count - 1] = innerTmp[innerTmp.Count - 1] + ",";
                }
            }

            tmp.AddRange(innerTmp);

            tmp.Add("}");

            return tmp;
        }

        /// <summary>
        /// Yields indent times indentCharLength spaces. Example: 2 levels of 4 gives 8 spaces. Zero
        /// or negative levels give an empty string.
        /// </summary>
        private static string CreateIndent(int indent, int indentCharLength)
        {
            string defaultIndentStr = CreateDefaultIndentStr(indentCharLength);

            string indentStr = "";
            for (int i = 0; i < indent; i++)
            {
                indentStr += defaultIndentStr;
            }

            return indentStr;
        }

        /// <summary>
        /// A zero or negative length gives an empty string, so every line then starts without
        /// indentation.
        /// </summary>
        private static string CreateDefaultIndentStr(int indentCharLength)
        {
            string tmp = "";
            for (int i = 0; i < indentCharLength; i++)
            {
                tmp += " ";
            }

            return tmp;
        }

        /// <summary>
        /// Uses JsonTextWriter's default settings, so the token comes out as compact one-line JSON
        /// with quoting and escaping. Example: string a"b becomes "a\"b", and a null token becomes
        /// null.
        /// </summary>
        private static string CreateJValueStr(JToken value)
        {
            StringBuilder sb = new StringBuilder();
            JsonTextWriter jsonWriter = new JsonTextWriter(new StringWriter(sb));
            value.WriteTo(jsonWriter);

            return sb.ToString();
        }


        #endregion
    }
}
