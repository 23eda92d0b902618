/*
 * Gives ZenriTec-style access to BufTranslationClass. Scalar and raw-text calls pass straight
 * through. Calls that return encoded strings are decoded into arrays, but only when the inner call
 * reports success. On failure, the ref array parameters keep the caller's value, while the out
 * array parameters come back empty. Dispose only drops the reference, so any call made after it
 * throws NullReferenceException.
 */
using System;

namespace ValbetiaTranslationLibrary
{
    /// <summary>
    /// IxmeRel の BufTranslation を ZenriTec の形で呼ぶ。文字列で返る情報は配列に戻す。
    /// </summary>
    public class ValbetiaTranslationWrapper : IDisposable
    {
        /// <summary>
        /// Each wrapper constructs its own BufTranslationClass, and so gets its own inner object.
        /// </summary>
        private IBufTranslation bt = new BufTranslationClass();

        public void Dispose()
        {
            bt = null;
        }

        public bool GetModelName(out string _name)
        {
            return bt.getModelName(out _name);
        }

        public bool GetNumberOfFan(out int _num)
        {
            return bt.getNumberOfFan(out _num);
        }

        public bool GetMaxHdd(out int _num)
        {
            return bt.getMaxHdd(out _num);
        }

        public bool GetMaxDriveTemperature(out int _temp)
        {
            return bt.getMaxDriveTemperature(out _temp);
        }

        public bool GetMaxCpuTemperature(out int _temp)
        {
            return bt.getMaxCpuTemperature(out _temp);
        }

        public bool SetFanSpeed(BT_FAN_SPEED _fan_speed)
        {
            return bt.setFanSpeed(_fan_speed);
        }

        /// <summary>
        /// The parameter is ref but the inner call is out, so the caller's value is always
        /// overwritten, even when false is returned.
        /// </summary>
        public bool IsFanSetStop(ref bool _stop)
        {
            return bt.isFanSetStop(out _stop);
        }

        /// <summary>
        /// On false, _fs stays as passed. On true, it becomes a new array with one speed per
        /// record.
        /// </summary>
        public bool GetFanSpeed(ref uint[] _fs)
        {
            string str;
            if (!bt.getFanSpeed(out str))
            {
                return false;
            }
            _fs = ValbetiaTranslationDecode.Decode_FanSpeed(str);
            return true;
        }

        public bool GetPsuStatus(ref BT_PSU_STATUS _state)
        {
            // As with IsFanSetStop, _state is overwritten even when false is returned.
            return bt.getPsuStatus(out _state);
        }

        public bool GetHddInformation(ref BT_HDD_INFORMATION[] _hi)
        {
            string str;
            if (!bt.getHddInformation(out str))
            {
                return false;
            }
            // Decoding runs only after success. A malformed string throws from here with _hi
            // unchanged.
            _hi = ValbetiaTranslationDecode.Decode_HddInformation(str);
            return true;
        }

        public bool SetHddPower(BT_HDD_LOCATION _loc, bool _on)
        {
            return bt.setHddPower(_loc, _on);
        }

        public bool changePdUnconfiguredGood(BT_HDD_LOCATION _loc)
        {
            return bt.changePdUnconfiguredGood(_loc);
        }

        public bool RescanDisk()
        {
            return bt.rescanDisk();
        }

        public bool GetPDInformation(out BT_MCI_PD_INFORMATION[] _pdi)
        {
            string str;
            // Set before the call, so a failure yields an empty array instead of null. A decode
            // exception also leaves this empty array in place.
            _pdi = new BT_MCI_PD_INFORMATION[0];
            if (!bt.getPDInformation(out str))
            {
                return false;
            }
            _pdi = ValbetiaTranslationDecode.Decode_PDInformation(str);
            return true;
        }

        public bool GetLDInformation(out BT_MCI_LD_INFORMATION[] _ldi)
        {
            string str;
            // Same rule as GetPDInformation: an empty array on failure, replaced only after a
            // successful decode.
            _ldi = new BT_MCI_LD_INFORMATION[0];
            if (!bt.getLDInformation(out str))
            {
                return false;
            }
            _ldi = ValbetiaTranslationDecode.Decode_LDInformation(str);
            return true;
        }

        // diskpart の出力 (取れなければ "")
        public bool GetVolumeStatus(out string _standardoutput)
        {
            return bt.getVolumeStatus(out _standardoutput);
        }

        public bool GetListDisk(out string _standardoutput)
        {
            // Returned as raw text, like GetDetailDisk below.
            return bt.getListDisk(out _standardoutput);
        }

        public bool GetDetailDisk(uint _diskNo, out string _standardoutput)
        {
            return bt.getDetailDisk(_diskNo, out _standardoutput);
        }
    }
}
