using System;
using System.Collections.Generic;
using ValbetiaAppLogLibrary;
using ValbetiaErrorStructLibrary;
using ValbetiaMiconLibrary;
using ValbetiaSettingFileLibrary;
using ValbetiaTranslationLibrary;

namespace ValbetiaErrorActionLibrary
{
    public class CoolingFailureEventArgs : EventArgs
    {
        public bool Recovery;
    }

    /// <summary>
    /// The errors and infos occurring now. ZenriTec resends every state on each pass, so an action
    /// runs only when a state changes: on an occurrence the panel shows it, the buzzer sounds and the
    /// mail goes out as ErrorAction.xml says; on a recovery the panel shows what still occurs.
    /// </summary>
    public static class ErrorActionList
    {
        public static event EventHandler<CoolingFailureEventArgs> CoolingFailureOccured;

        private static readonly List<ValbetiaErrorStructDetail> occurring = new List<ValbetiaErrorStructDetail>();

        /// <summary>
        /// The newest error still occurring, e.g. "E30 HDD1"; "" when there is none.
        /// </summary>
        public static string LastError
        {
            get
            {
                lock (occurring)
                {
                    ValbetiaErrorStructDetail last = occurring.FindLast(x => x.kind == (byte)ErrorInfoKind.Error);
                    return last == null ? "" : last.ToString();
                }
            }
        }

        public static void Notify(ValbetiaErrorStructDetail ei)
        {
            ErrorAction action = ValbetiaSettingFileActionList.GetErrorInfoAction(ei);
            lock (occurring)
            {
                int index = occurring.FindIndex(x => x.kind == ei.kind && x.code == ei.code && x.targetType == ei.targetType && x.target == ei.target);
                if ((index >= 0) != ei.errorRecovery)
                {
                    return;
                }
                Logger.Notice((ei.errorRecovery ? "Recovered: " : "Occurred: ") + ei);
                if (ei.errorRecovery)
                {
                    occurring.RemoveAt(index);
                }
                else
                {
                    occurring.Add(ei);
                }

                try
                {
                    ShowOnPanel(action, ei.errorRecovery);
                }
                catch (Exception e)
                {
                    Logger.ExceptionError(e);
                }
            }

            if (!ei.errorRecovery && action.sendmail)
            {
                new ActionSendMail().DoAction(action.sendmailScript.forward + "*" + action.sendmailScript.backward);
            }

            ValbetiaErrorStructDetail coolingFailure = ValbetiaErrorStructDetail.CreateCoolingFailureError();
            if (ei.kind == coolingFailure.kind && ei.code == coolingFailure.code && CoolingFailureOccured != null)
            {
                CoolingFailureOccured(null, new CoolingFailureEventArgs { Recovery = ei.errorRecovery });
            }
        }

        /// <summary>
        /// The LEDs and LCD text of all that occurs; the buzzer sounds for a new one and stops when
        /// nothing that sounds it occurs any more.
        /// </summary>
        private static void ShowOnPanel(ErrorAction action, bool recovery)
        {
            BT_LED_ITEM led = BT_LED_ITEM.OFF;
            string lcdText = null;
            bool buzzing = false;
            foreach (ValbetiaErrorStructDetail x in occurring)
            {
                ErrorAction a = ValbetiaSettingFileActionList.GetErrorInfoAction(x);
                led |= a.led;
                lcdText = a.lcd ? x.ToString() : lcdText;
                buzzing |= a.buzzer != BT_BUZZER_SOUND.STOP;
            }
            Micon.ShowErrorStatus(led, lcdText);
            if (!recovery && action.buzzer != BT_BUZZER_SOUND.STOP)
            {
                Micon.BuzzerOn(action.buzzer);
            }
            else if (recovery && !buzzing)
            {
                Micon.BuzzerOn(BT_BUZZER_SOUND.STOP);
            }
        }
    }
}
