/*
 * A modal dialog loads both values once when it is built and writes the trimmed values back on
 * Save. It stays open after saving and shows a confirmation label.
 */
using System.Drawing;
using System.Windows.Forms;

namespace HoyhoitLauncher;

/// <summary>
/// hoyhoit 서버 주소와 API 키를 바꾸는 창.
/// </summary>
internal sealed class SettingsForm : Form
{
    private readonly TextBox _baseUrlBox = new() { Left = 110, Top = 20, Width = 340 };
    private readonly TextBox _apiKeyBox = new() { Left = 110, Top = 55, Width = 340 };
    private readonly Label _savedLabel = new() { Left = 110, Top = 90, Width = 340, ForeColor = Color.SeaGreen, Visible = false };

    public SettingsForm()
    {
        Text = "hoyhoit 설정";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(470, 170);

        var baseUrlLabel = new Label { Text = "서버 주소", Left = 20, Top = 23, Width = 80 };
        var apiKeyLabel = new Label { Text = "API 키", Left = 20, Top = 58, Width = 80 };

        // Read only here, so edits made to the file while the form is open don't show until a new
        // form is created.
        var (baseUrl, apiKey) = HoyhoitConfig.Load();
        _baseUrlBox.Text = baseUrl;
        _apiKeyBox.Text = apiKey;

        var saveButton = new Button { Text = "저장", Left = 270, Top = 125, Width = 85 };
        saveButton.Click += (_, _) =>
        {
            // Trimming means leading or trailing spaces never reach the file, and a blank box
            // saves an empty string.
            HoyhoitConfig.Save(_baseUrlBox.Text.Trim(), _apiKeyBox.Text.Trim());
            _savedLabel.Text = "저장했습니다.";
            // The label stays visible after later edits, so it reports only that some save
            // happened during this session.
            _savedLabel.Visible = true;
        };

        var closeButton = new Button { Text = "닫기", Left = 365, Top = 125, Width = 85 };
        closeButton.Click += (_, _) => Close();

        Controls.AddRange(new Control[] { baseUrlLabel, _baseUrlBox, apiKeyLabel, _apiKeyBox, _savedLabel, saveButton, closeButton });
        // Enter triggers a save, and Escape closes the form, discarding any edits that weren't
        // saved.
        AcceptButton = saveButton;
        CancelButton = closeButton;
    }
}
