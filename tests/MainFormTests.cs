/*
 * Drives a live MainForm through its buttons. Each test gets a newly shown form and an emptied
 * config folder, reads the private _folderBox and _runButton by reflection, and answers the modal
 * windows with ClickAndAnswer. The Run tests put a shell script named hoyhoit.exe beside the test
 * assembly. The script writes its working directory to a record file unique to the test, and
 * Dispose deletes both files.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Windows.Forms;
using Xunit;

namespace HoyhoitLauncher.Tests;

public class MainFormTests : IDisposable
{
    private readonly MainForm _main = new();
    private readonly string _hoyhoitPath = Path.Combine(AppContext.BaseDirectory, "hoyhoit.exe");
    /// <summary>
    /// The Guid makes a record left over from another test unable to satisfy or spoil this test's
    /// checks.
    /// </summary>
    private readonly string _recordPath = Path.Combine(Path.GetTempPath(), $"hoyhoit-ran-{Guid.NewGuid():N}");

    public MainFormTests()
    {
        HoyhoitConfigTests.ResetConfigDir();
        _main.Show();
    }

    public void Dispose()
    {
        _main.Dispose();
        File.Delete(_hoyhoitPath);
        File.Delete(_recordPath);
    }

    /// <summary>
    /// A wrong field name makes GetValue run on null and throw, so a renamed field fails loudly.
    /// </summary>
    private T Field<T>(string name) =>
        (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(_main);

    /// <summary>
    /// Single throws when no button or more than one button carries the caption.
    /// </summary>
    private Button ButtonNamed(string text) => _main.Controls.OfType<Button>().Single(b => b.Text == text);

    /// <summary>
    /// Clicks the button and hands the modal window it opens to answer, from a Timer that the dialog's
    /// own message loop runs. Returns the window's title, or null when none opened.
    /// </summary>
    private string? ClickAndAnswer(Button button, Action<Form> answer)
    {
        string? title = null;
        Exception? failure = null;
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            // Takes the last visible open form other than the main window as the dialog. Ticks
            // that come before it appears just return.
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != _main && f.Visible);
            if (dialog is null) return;
            // Stopping before answering means the answer runs only once, even if later ticks come
            // while the dialog is still open.
            timer.Stop();
            title = dialog.Text;
            try { answer(dialog); }
            catch (Exception ex) { failure = ex; dialog.Close(); }
        };
        timer.Start();
        button.PerformClick();
        // When no window opened, the click has already returned. Stopping here keeps the timer
        // from firing later, and title stays null.
        timer.Stop();
        if (failure is not null) throw new Exception("answering the dialog failed", failure);
        return title;
    }

    /// <summary>Makes a folder whose name holds a space and leaves it chosen, as the dialog would.</summary>
    private string ChooseNewFolder()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"hoyhoit work {Guid.NewGuid():N}")).FullName;
        Field<TextBox>("_folderBox").Text = folder;
        Field<Button>("_runButton").Enabled = true;
        return folder;
    }

    private void WriteHoyhoit()
    {
        // Written aside and renamed, so the record never shows up half written.
        File.WriteAllText(_hoyhoitPath, $"#!/bin/sh\npwd > '{_recordPath}.part' && mv '{_recordPath}.part' '{_recordPath}'\n");
        // The script uses pwd, so the record holds the directory it was started in. Waiting for
        // chmod sets the execute bit before any click on Run.
        Process.Start("chmod", $"+x \"{_hoyhoitPath}\"")!.WaitForExit();
    }

    [Fact]
    public void Settings_show_the_saved_values_and_save_them_trimmed_keeping_other_keys()
    {
        HoyhoitConfigTests.WriteConfig("{ \"baseUrl\": \"http://old\", \"apiKey\": \"old-key\", \"theme\": \"dark\" }");
        string[]? shown = null;
        var savedShown = false;

        ClickAndAnswer(ButtonNamed("설정"), dialog =>
        {
            var boxes = dialog.Controls.OfType<TextBox>().ToArray();
            shown = boxes.Select(b => b.Text).ToArray();
            // The spaces around both values test the trimming checked at the end.
            boxes[0].Text = "  http://new ";
            boxes[1].Text = " new-key  ";
            ((Button)dialog.AcceptButton).PerformClick();
            // Read before Cancel closes the dialog. This confirms that the accept button showed
            // its confirmation label without closing the window.
            savedShown = dialog.Controls.OfType<Label>().Single(l => l.Text == "저장했습니다.").Visible;
            ((Button)dialog.CancelButton).PerformClick();
        });

        Assert.Equal(new[] { "http://old", "old-key" }, shown);
        Assert.True(savedShown);
        var root = JsonNode.Parse(File.ReadAllText(HoyhoitConfig.ConfigPath))!;
        Assert.Equal("http://new", (string?)root["baseUrl"]);
        Assert.Equal("new-key", (string?)root["apiKey"]);
        // A key other than the two values must survive the save.
        Assert.Equal("dark", (string?)root["theme"]);
    }

    [Fact]
    public void Choosing_a_folder_fills_the_box_and_enables_Run_and_cancelling_changes_nothing()
    {
        var folderBox = Field<TextBox>("_folderBox");
        var runButton = Field<Button>("_runButton");

        // Cancelling must leave the box empty and Run disabled, as they were on a fresh form.
        ClickAndAnswer(ButtonNamed("폴더 선택..."), dialog => ((Button)dialog.CancelButton).PerformClick());
        Assert.Equal("", folderBox.Text);
        Assert.False(runButton.Enabled);

        ClickAndAnswer(ButtonNamed("폴더 선택..."), dialog =>
        {
            // Mono's folder tree: Desktop, holding Personal (HOME) and My Computer.
            var tree = dialog.Controls.OfType<TreeView>().Single();
            // Choosing Personal must put the path of SpecialFolder.Personal into the box.
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Personal");
            ((Button)dialog.AcceptButton).PerformClick();
        });
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folderBox.Text);
        Assert.True(runButton.Enabled);
    }

    [Fact]
    public void Run_starts_hoyhoit_through_cmd_in_the_chosen_folder()
    {
        var folder = ChooseNewFolder();
        WriteHoyhoit();

        // Null means no window opened during the click. Any window that does open is closed so the
        // assertion can fail cleanly.
        Assert.Null(ClickAndAnswer(Field<Button>("_runButton"), dialog => dialog.Close()));

        // The script runs apart from the test, so this polls up to 50 × 100 ms = 5 s. The record
        // appears only after mv, so once it exists it is complete.
        for (var i = 0; i < 50 && !File.Exists(_recordPath); i++) Thread.Sleep(100);
        // Trim drops pwd's newline. The space in the folder name checks that the path reached the
        // script intact.
        Assert.Equal(folder, File.ReadAllText(_recordPath).Trim());
        // A non-recursive delete is enough, because the record lives in the temp root and not in
        // this folder.
        Directory.Delete(folder);
    }

    [Fact]
    public void Run_shows_a_message_and_starts_nothing_for_a_deleted_folder_or_a_missing_hoyhoit()
    {
        var folder = ChooseNewFolder();
        var runButton = Field<Button>("_runButton");

        // hoyhoit.exe is missing.
        Assert.Equal("hoyhoit", ClickAndAnswer(runButton, dialog => dialog.Close()));

        // The folder was deleted after it was chosen.
        WriteHoyhoit();
        Directory.Delete(folder);
        Assert.Equal("hoyhoit", ClickAndAnswer(runButton, dialog => dialog.Close()));

        // Gives a process that started by mistake half a second to write its record before the
        // check that none exists.
        Thread.Sleep(500);
        Assert.False(File.Exists(_recordPath));
    }
}
