/*
 * Shows each of two modal alias prompts and drives it from its Shown handler: the handler types or
 * picks an alias and clicks the button while ShowDialog is still running. After the dialog closes,
 * the test checks the dialog result and the alias property. Find and All walk the whole control
 * tree depth-first to reach the first control of a given type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms;
using Xunit;

namespace Pelvirio.Tests.Amadeus
{
    /// <summary>
    /// The two multi-user prompts of the hub link, shown once each (under Xvfb) with the agent's input.
    /// </summary>
    public class AmadeusPromptTests
    {
        [Fact]
        public void ThePromptsTakeTheAliasTheAgentEntersOrPicks()
        {
            using (var prompt = new AmadeusMultiUserPrompt(new List<string> { "JSMITH", "AJONES" }))
            {
                // The input is applied from Shown because ShowDialog blocks until the form closes,
                // and the click is what must end the dialog with OK here.
                prompt.Shown += (s, e) =>
                {
                    Find<TextBox>(prompt).Text = "XX,AJONES";
                    Find<Button>(prompt).PerformClick();
                };
                Assert.Equal(DialogResult.OK, prompt.ShowDialog());
                Assert.Equal("XX,AJONES", prompt.UserAliasEntered);
            }

            using (var select = new AmadeusMultiUserSelectPrompt { PossibleUsers = new List<string> { "JSMITH", "AJONES" } })
            {
                select.Shown += (s, e) =>
                {
                    Find<ComboBox>(select).SelectedIndex = 1;
                    Find<Button>(select).PerformClick();
                };
                Assert.Equal(DialogResult.OK, select.ShowDialog());
                Assert.Equal("AJONES", select.UserAliasSelected);
            }
        }

        /// <summary>
        /// Returns the first T in depth-first order, so on a form with several buttons it takes
        /// whichever is reached first; First throws if the form holds none.
        /// </summary>
        private static T Find<T>(Control form) where T : Control
        {
            return All(form).OfType<T>().First();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
