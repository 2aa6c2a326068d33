/*
 * Plays one turn through the real window by clicking buttons by caption, with the data folder
 * pointed at a fresh temporary directory, then reads the autosaved JSON to confirm the first hero
 * moved one space and play passed on.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Xunit;

public class GameFormTests {
  static bool Click(Control root, string text) {
    // Searches depth first through nested containers, clicks only the first matching button and
    // stops.
    foreach (Control c in root.Controls) if (c is Button b && b.Text == text) { b.PerformClick(); return true; } else if (Click(c, text)) return true;
    return false;
  }

  [Fact] public void ATurnPlayedInTheWindowIsAutosaved() {
    Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RULES.txt")));
    string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
    using (var form = new GameForm()) {
      form.Show();
      Assert.True(Click(form, "Roll the die") && Click(form, "Move figure") && Click(form, "End turn"));
    }
    var s = new JavaScriptSerializer().Deserialize<State>(File.ReadAllText(Path.Combine(home, "Veltarel", "LastDiscipleBoard", "save.json")));
    Assert.Equal(1, s.heroes[0].pos); Assert.Equal(1, s.active);
  }
}
