/*
 * Holds one mail message's sender, recipient, subject and body, and saves or loads it as a
 * MailMessage XML element with From, To, Subject and Body children. Write emits exactly the layout
 * that Read looks for, so a written message reads back the same. All fields start as empty strings
 * and change only by assignment or by a matching child element found during Read.
 */
using System;
using System.Xml;


namespace BUG.NorvaTor.Buffalo.Nas.BMailLib
{
    /// <summary>メールメッセージフォーマット</summary>
    public class MailMessage
    {
        /// <summary>送信元アドレス</summary>
        /// <remarks>SMTPサーバに対してFROM：コマンドで入力するアドレス「アカウント名」＠「ドメイン名」の書式であること</remarks>
        private string m_From = String.Empty;

        /// <summary>宛先Ｅメールアドレス</summary>
        /// <remarks>SMTPサーバに対してTO：コマンドで入力するアドレス「アカウント名」＠「ドメイン名」の書式であること</remarks>
        private string m_To = String.Empty;

        /// <summary>メールタイトル</summary>
        private string m_Subject = String.Empty;

        /// <summary>メール本文</summary>
        private string m_Body = String.Empty;


        public MailMessage()
        {
        }


        public MailMessage(string inFrom, string inTo, string inSubject, string inBody)
        {
            m_From = inFrom;
            m_To = inTo;
            m_Subject = inSubject;
            m_Body = inBody;
        }

        /// <summary>
        /// Copies the four strings; since they are immutable, later changes to either object do not
        /// affect the other.
        /// </summary>
        public MailMessage(MailMessage inMessage)
        {
            m_From = inMessage.From;
            m_To = inMessage.To;
            m_Subject = inMessage.Subject;
            m_Body = inMessage.Body;
        }


        /// <summary>送信元アドレス</summary>
        /// <remarks>SMTPサーバに対してFROM：コマンドで入力するアドレス「アカウント名」＠「ドメイン名」の書式であること</remarks>
        public string From
        {
            get { return m_From; }
            set { m_From = value; }
        }
        /// <summary>宛先Ｅメールアドレス</summary>
        /// <remarks>SMTPサーバに対してTO：コマンドで入力するアドレス「アカウント名」＠「ドメイン名」の書式であること</remarks>
        public string To
        {
            get { return m_To; }
            set { m_To = value; }
        }


        /// <summary>メールタイトル</summary>
        public string Subject
        {
            get { return m_Subject; }
            set { m_Subject = value; }
        }


        /// <summary>メール本文</summary>
        public string Body
        {
            get { return m_Body; }
            set { m_Body = value; }
        }


        public void Read(XmlReader inReader)
        {
            bool readMailMessage = false;
            // Read consumes the reader to its end rather than stopping at the closing MailMessage
            // tag, so nothing after it can be read from the same reader; if several MailMessage
            // elements occur, later children overwrite earlier ones.
            while (inReader.Read())
            {
                switch (inReader.NodeType)
                {
                case XmlNodeType.Element:
                    // Children are taken only while inside a MailMessage element, so a From
                    // element elsewhere is ignored, as are unknown names inside it; a missing
                    // child leaves that field at its previous value.
                    if (readMailMessage)
                    {
                        switch (inReader.LocalName)
                        {
                        case "From":        m_From = inReader.ReadString(); break;
                        case "To":          m_To = inReader.ReadString(); break;
                        case "Subject":     m_Subject = inReader.ReadString(); break;
                        case "Body":        m_Body = inReader.ReadString(); break;
                        }
                    }
                    else if (inReader.LocalName == "MailMessage")
                        readMailMessage = true;
                    break;
                case XmlNodeType.EndElement:
                    if (inReader.LocalName == "MailMessage")
                        readMailMessage = false;
                    break;
                }
            }
        }

        public void Write(XmlWriter inWriter)
        {
            // Start and end calls must stay paired in this order, and the element names must match
            // those in Read for the data to load again.
            inWriter.WriteStartElement("MailMessage");
            inWriter.WriteStartElement("From");     inWriter.WriteValue(m_From);    inWriter.WriteEndElement();
            inWriter.WriteStartElement("To");       inWriter.WriteValue(m_To);      inWriter.WriteEndElement();
            inWriter.WriteStartElement("Subject");  inWriter.WriteValue(m_Subject); inWriter.WriteEndElement();
            inWriter.WriteStartElement("Body");     inWriter.WriteValue(m_Body);    inWriter.WriteEndElement();
            inWriter.WriteEndElement();
        }
    }
}
