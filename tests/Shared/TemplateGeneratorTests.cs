/*
 * Checks the template engine's loops, missing values, property paths, method calls and conditions,
 * with the data given as a dictionary of named objects.
 */
using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Shared.Templating;
using Xunit;

namespace Pelvirio.Tests.Shared
{
    public class TemplateGeneratorTests
    {
        [Fact]
        public void RendersALoopAndMissingValues()
        {
            var data = new Dictionary<string, object> { { "Response", new List<string> { "1 BA 117", "2 BA 178" } } };

            // The last-response text template of DecoderSuite, then a loud and a quiet missing value.
            string result = TemplateGenerator.Generate(data, "#foreach($rl in $Response)$rl\r\n#end$Missing.Name|$!Missing|$!{Missing}");

            // A missing value in plain form stays in the output as written, while the $! forms,
            // with or without braces, print nothing.
            Assert.Equal("1 BA 117\r\n2 BA 178\r\n$Missing.Name||", result);
        }

        [Fact]
        public void RendersPropertyPathsMethodCallsAndConditions()
        {
            var data = new Dictionary<string, object>
            {
                { "SessionInfo", new { GenPNRInfo = new { RecordLocator = "ABC123" } } },
                { "FirstPassenger", new { Name = new { Surname = "Smith" } } },
                { "TodaysDate", new DateTime(2026, 3, 5, 14, 30, 0) },
                { "Segments", new[] { new { Type = "Flight", Paid = true }, new { Type = "Hotel", Paid = false }, new { Type = "Car", Paid = true } } }
            };

            // LorviNix's default attachment name.
            Assert.Equal("ABC123-Smith-20260305143000.pdf", TemplateGenerator.Generate(data,
                "$!{SessionInfo.GenPNRInfo.RecordLocator}-$!{FirstPassenger.Name.Surname}-${TodaysDate.ToString(\"yyyyMMddHHmmss\")}.pdf"));

            // The paid Flight takes the first branch and the unpaid Hotel takes the elseif. The
            // Car is paid but is no flight, so it falls to else, which gives "[F][H][-C]".
            Assert.Equal("[F][H][-C]", TemplateGenerator.Generate(data,
                "#foreach($s in $Segments)[#if($s.Type == \"Flight\" && $s.Paid)F#elseif(!$s.Paid)H#else-C#end]#end"));
        }
    }
}
