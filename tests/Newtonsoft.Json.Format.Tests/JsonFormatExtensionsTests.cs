/*
 * Tests the JSON formatting extension methods by comparing their output with expected text. Each
 * expected string is built line by line with `Lines`. The tests cover the default four-space
 * indent with quoted names, and file output that replaces an existing file. They check that the
 * writer overload leaves its writer open and unflushed, and where commas and empty containers
 * land. They also cover the indent and quoting arguments, and string values that hold JSON objects
 * or arrays, which are expanded in place.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Format;
using Xunit;

namespace Newtonsoft.Json.Format.Tests
{
    public class JsonFormatExtensionsTests
    {
        /// <summary>
        /// Holds one nested object and one array, so a single expected text covers both container
        /// kinds.
        /// </summary>
        private static readonly object Sample = new { Name = "n", Inner = new { Id = 1 }, Tags = new[] { "a" } };

        private static readonly string SampleText = Lines(
            "{",
            "    \"Name\": \"n\",",
            "    \"Inner\": {",
            "        \"Id\": 1",
            "    },",
            "    \"Tags\": [",
            "        \"a\"",
            "    ]",
            "}");

        /// <summary>
        /// Joins with `Environment.NewLine`, so expected text matches the platform line ending the
        /// formatter emits.
        /// </summary>
        private static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        [Fact]
        public void ToFormatJsonStr_IndentsWithFourSpacesAndQuotedNames()
        {
            Assert.Equal(SampleText, Sample.ToFormatJsonStr());
        }

        [Fact]
        public void ToFormatJson_Path_ReplacesLongerExistingFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The 500 characters are longer than the JSON output, so any leftover tail would
                // show if the file were not truncated.
                File.WriteAllText(path, new string('x', 500));
                Sample.ToFormatJson(path);
                Assert.Equal(SampleText, File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ToFormatJson_Writer_LeavesWriterOpenAndUnflushed()
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);

            Sample.ToFormatJson(writer);

            // A zero-length stream shows the method did not flush the writer.
            Assert.Equal(0, stream.Length);
            // Writing and flushing afterward would throw if the writer had been disposed. It also
            // confirms the JSON was only buffered.
            writer.Write("!");
            writer.Flush();
            Assert.Equal(SampleText + "!", new UTF8Encoding(false).GetString(stream.ToArray()));
        }

        [Fact]
        public void Commas_LandOnClosingLinesAndEmptyContainersTakeTwoLines()
        {
            // Mixes an object, an array and an empty object inside one array, then adds an empty
            // array, to show where commas go between siblings.
            object obj = new { List = new object[] { new { A = 1 }, new[] { 2 }, new { } }, Empty = new int[0] };

            Assert.Equal(Lines(
                "{",
                "    \"List\": [",
                "        {",
                "            \"A\": 1",
                "        },",
                "        [",
                "            2",
                "        ],",
                "        {",
                "        }",
                "    ],",
                "    \"Empty\": [",
                "    ]",
                "}"), obj.ToFormatJsonStr());
        }

        [Fact]
        public void IndentWidthAndBareNames_FollowTheArguments()
        {
            Assert.Equal(Lines(
                "{",
                "  Name: \"n\",",
                "  Inner: {",
                "    Id: 1",
                "  },",
                "  Tags: [",
                "    \"a\"",
                "  ]",
                "}"), Sample.ToFormatJsonStr(2, false));
            // With a zero indent, every line starts at column zero, but line breaks stay.
            Assert.Equal(Lines(
                "{",
                "\"Name\": \"n\",",
                "\"Inner\": {",
                "\"Id\": 1",
                "},",
                "\"Tags\": [",
                "\"a\"",
                "]",
                "}"), Sample.ToFormatJsonStr(0));

            // The name contains a quote, a backslash and a newline.
            object names = new System.Collections.Generic.Dictionary<string, int> { ["a\"b\\c\n"] = 1 };
            Assert.Equal(Lines("{", "    \"a\\\"b\\\\c\\n\": 1", "}"), names.ToFormatJsonStr());
            // Bare names keep their escape sequences and drop only the surrounding quotes.
            Assert.Equal(Lines("{", "    a\\\"b\\\\c\\n: 1", "}"), names.ToFormatJsonStr(false));
        }

        [Fact]
        public void StringValues_NestOnlyJsonObjectsAndArrays()
        {
            // `Num` parses as a number and `Bad` is not valid JSON, so only `Obj` and `Arr` should
            // be expanded.
            object obj = new { Obj = "{\"a\":\"b\\\\\"}", Arr = "[1]", Num = "123", Bad = "{oops" };

            // Expanded content is indented relative to its property. Its quotes and backslashes
            // are escaped again because it is still a string value.
            Assert.Equal(Lines(
                "{",
                "    \"Obj\": \"{",
                "        \\\"a\\\": \\\"b\\\\\\\\\\\"",
                "    }\",",
                "    \"Arr\": \"[",
                "        1",
                "    ]\",",
                "    \"Num\": \"123\",",
                "    \"Bad\": \"{oops\"",
                "}"), obj.ToFormatJsonStr());
        }
    }
}
