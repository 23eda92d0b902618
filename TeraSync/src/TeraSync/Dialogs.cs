/*
 * Builds small modal input dialogs from one base form. The constructor lays out one label and text
 * box per label key, then OK and Cancel buttons, and adds a Load handler for an optional position.
 * Each subclass overrides only Input_OK, which the OK button calls: false shows an error and keeps
 * the dialog open, and true closes it with DialogResult.OK. Results go back through public fields
 * that are filled only on success, or, for the search password, through the static
 * DlgMainSetting.Password_String.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using BUG.NorvaTor.Buffalo.Nas.BMailLib;
using LanguageXML;

namespace TeraSync
{
    /// <summary>
    /// 入力欄と OK・キャンセルボタンの小さなダイアログ
    /// </summary>
    public class DlgInputBase : Form
    {
        protected CLanguage cLanguage;
        /// <summary>
        /// One box per label, in the same order, so subclasses read m_TxtInput[0] for the first
        /// label.
        /// </summary>
        protected TextBox[] m_TxtInput;
        /// <summary>表示位置（未設定は画面中央）</summary>
        public Point m_Location = Point.Empty;

        protected DlgInputBase(CLanguage m_cLanguage, string title, bool password, params string[] labels)
        {
            cLanguage = m_cLanguage;
            Text = cLanguage.GetLangText(title);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Each label and box pair takes 50 pixels, plus 45 for the buttons: two labels give a
            // height of 145, with the buttons at y = 112.
            ClientSize = new Size(300, 50 * labels.Length + 45);
            m_TxtInput = new TextBox[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                Controls.Add(new Label { Text = cLanguage.GetLangText(labels[i]), Location = new Point(12, 10 + 50 * i), AutoSize = true });
                m_TxtInput[i] = new TextBox { Location = new Point(14, 28 + 50 * i), Width = 272, UseSystemPasswordChar = password };
                Controls.Add(m_TxtInput[i]);
            }
            // OK has no DialogResult of its own, so the form closes only when Input_OK returns
            // true; Cancel carries DialogResult.Cancel and closes directly.
            Button ok = new Button { Text = cLanguage.GetLangText("Bottun_OK"), Location = new Point(130, ClientSize.Height - 33), Width = 75 };
            Button cancel = new Button { Text = cLanguage.GetLangText("Bottun_Cancel"), Location = new Point(211, ClientSize.Height - 33), Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += delegate { if (Input_OK()) { DialogResult = DialogResult.OK; Close(); } };
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter goes through OK, including its Input_OK check, and Escape acts as Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            // Applied at Load so m_Location may be set after construction; Point.Empty means
            // centred, so a requested position of exactly (0,0) cannot be chosen.
            Load += delegate
            {
                if (m_Location != Point.Empty)
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = m_Location;
                }
            };
        }

        /// <summary>OK のときの処理（false で閉じない）</summary>
        protected virtual bool Input_OK()
        {
            return true;
        }

        protected void Error(string key)
        {
            MessageBox.Show(this, cLanguage.GetLangText(key), cLanguage.GetLangText("Msg_Title_Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// 探索する IP アドレスの入力
    /// </summary>
    public class DlgSettingIpAddress : DlgInputBase
    {
        public bool Set_IpAddress_flag = false;
        public string Set_IpAddress = null;

        public DlgSettingIpAddress(CLanguage m_cLanguage) : base(m_cLanguage, "Title_IpAddress", false, "Label_IpAddress")
        {
        }

        protected override bool Input_OK()
        {
            IPAddress address;
            string text = m_TxtInput[0].Text.Trim();
            // The four-part test rejects short forms such as "10.1" that TryParse alone would
            // accept; the trimmed text is what gets parsed.
            if (text.Split('.').Length != 4 || !IPAddress.TryParse(text, out address))
            {
                Error("Msg_Error_10");
                return false;
            }
            // Stored in the form ToString gives back, and the flag is set only here, so callers
            // can tell OK from Cancel.
            Set_IpAddress = address.ToString();
            Set_IpAddress_flag = true;
            return true;
        }
    }

    /// <summary>
    /// 探索用パスワードの設定（DlgMainSetting.Password_String）
    /// </summary>
    public class DlgSettingSearchPassword : DlgInputBase
    {
        public bool PassChange_Flag = false;

        public DlgSettingSearchPassword(CLanguage m_cLanguage) : base(m_cLanguage, "Title_SearchPass", true, "Label_Password", "Label_PasswordConfirm")
        {
        }

        protected override bool Input_OK()
        {
            // Two empty boxes also match, which sets an empty password.
            if (m_TxtInput[0].Text != m_TxtInput[1].Text)
            {
                Error("Msg_Error_15");
                return false;
            }
            DlgMainSetting.Password_String = m_TxtInput[0].Text;
            PassChange_Flag = true;
            return true;
        }
    }

    /// <summary>
    /// タスクを実行する Windows ユーザのパスワードの入力と認証
    /// </summary>
    public class DlgInputPassword : DlgInputBase
    {
        public bool Authentication = false;
        public string Password = null;

        public DlgInputPassword(CLanguage m_cLanguage) : base(m_cLanguage, "Title_InputPass", true, "Label_InputPass")
        {
        }

        protected override bool Input_OK()
        {
            // Checked against the current Windows user name; on failure nothing is stored and the
            // dialog stays open for another try.
            if (!LogonUserUtils.QueryLogonUser(Environment.UserName, m_TxtInput[0].Text))
            {
                Error("Msg_Error_20");
                return false;
            }
            Password = m_TxtInput[0].Text;
            Authentication = true;
            return true;
        }
    }
}
