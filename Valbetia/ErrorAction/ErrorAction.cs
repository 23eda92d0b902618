using System.Xml.Serialization;
using ValbetiaTranslationLibrary;

namespace ValbetiaErrorActionLibrary
{
    /// <summary>
    /// What RalneVia does when an error or info occurs: one &lt;action&gt; of ErrorAction.xml.
    /// </summary>
    public class ErrorAction
    {
        [XmlAttribute] public string kind = "";                         // ErrorInfoKind の名前
        [XmlAttribute] public string code = "*";                        // コード、* はその種類の全コード
        [XmlAttribute] public bool lcd;                                 // LCD にエラーを表示する
        [XmlAttribute] public BT_LED_ITEM led = BT_LED_ITEM.OFF;        // 点灯する LED
        [XmlAttribute] public BT_BUZZER_SOUND buzzer = BT_BUZZER_SOUND.STOP;
        [XmlAttribute] public bool sendmail;
        public SendmailScript sendmailScript = new SendmailScript();
    }

    public class SendmailScript
    {
        [XmlAttribute] public string forward = "";
        [XmlAttribute] public string backward = "";
    }
}
