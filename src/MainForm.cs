using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace HoyhoitLauncher;

internal sealed class MainForm : Form
{
    private readonly TextBox _folderBox;
    private readonly Button _runButton;

    public MainForm()
    {
        Text = "hoyhoit 실행기";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        ClientSize = new Size(460, 220);

        var guide = new Label
        {
            Text = "작업할 폴더를 고르면, 그 폴더에서 hoyhoit이 바로 시작됩니다.",
            Left = 20,
            Top = 20,
            Width = 420
        };

        _folderBox = new TextBox
        {
            Left = 20,
            Top = 55,
            Width = 360,
            ReadOnly = true,
            Text = "",
#if NET
            PlaceholderText = "아직 폴더를 선택하지 않았습니다"
#endif
        };

        var browseButton = new Button
        {
            Text = "폴더 선택...",
            Left = 20,
            Top = 90,
            Width = 150
        };
        browseButton.Click += OnBrowseClicked;

        var settingsButton = new Button
        {
            Text = "설정",
            Left = 260,
            Top = 90,
            Width = 120
        };
        settingsButton.Click += (_, _) => OpenSettings();

        _runButton = new Button
        {
            Text = "이 폴더에서 hoyhoit 실행",
            Left = 20,
            Top = 140,
            Width = 420,
            Height = 40,
            Enabled = false
        };
        _runButton.Click += OnRunClicked;

        Controls.AddRange(new Control[] { guide, _folderBox, browseButton, settingsButton, _runButton });
    }

    private void OnBrowseClicked(object? sender, EventArgs e)
    {
        using var dialog = new FolderBrowserDialog
        {
            Description = "hoyhoit을 실행할 폴더를 고르세요 (새 폴더를 만들 수도 있습니다).",
            ShowNewFolderButton = true,
#if NET
            UseDescriptionForTitle = true
#endif
        };

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            _folderBox.Text = dialog.SelectedPath;
            // Run stays disabled until a folder has been chosen once; it is never disabled again.
            _runButton.Enabled = true;
        }
    }

    private void OnRunClicked(object? sender, EventArgs e)
    {
        var targetFolder = _folderBox.Text;
        // The folder may have been deleted or renamed after it was picked, so existence is checked
        // again at run time.
        if (string.IsNullOrWhiteSpace(targetFolder) || !Directory.Exists(targetFolder))
        {
            MessageBox.Show(this, "먼저 폴더를 선택해 주세요.", "hoyhoit", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        // 이 exe가 있는 폴더에서 hoyhoit.exe를 찾는다. (같은 폴더에 두도록 배포한다)
        var exePath = Path.Combine(AppContext.BaseDirectory, "hoyhoit.exe");
        if (!File.Exists(exePath))
        {
            MessageBox.Show(this, "hoyhoit.exe를 찾을 수 없습니다. 이 실행기와 hoyhoit.exe가 같은 폴더에 있는지 확인해 주세요.", "hoyhoit", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // cmd.exe /k 로 띄우는 이유: hoyhoit이 끝난 뒤에도 창을 닫지 않고 출력을 보여주기 위해서다.
        var startInfo = new ProcessStartInfo
        {
            FileName = "cmd.exe",
            // With /s cmd strips only the outer pair of quotes, so the inner pair keeps a path with
            // spaces, parentheses or & whole.
            Arguments = $"/s /k \"\"{exePath}\"\"",
            WorkingDirectory = targetFolder,
            UseShellExecute = true
        };

        try
        {
            // Failures such as cmd.exe being unavailable surface here and are shown instead of
            // crashing the form.
            Process.Start(startInfo);
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, $"실행하지 못했습니다: {ex.Message}", "hoyhoit", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void OpenSettings()
    {
        // Modal and disposed on return, so each opening rereads the config file.
        using var form = new SettingsForm();
        form.ShowDialog(this);
    }
}
