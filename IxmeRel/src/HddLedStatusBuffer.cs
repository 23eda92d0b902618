/*
 * Keeps two parallel sets of per-drive LED error flags: a normal set that callers update through
 * setError, and an imhere set that is rebuilt from the normal set with a moving highlight laid on
 * top. init must run first, because it allocates both arrays and starts the pattern; before that
 * the arrays are null and Size is 0. The imhere set changes only when reset_imhere_pattern or
 * scroll_imhere_pattern runs, so a setError change shows up there at the next step. The moving
 * highlight exists only for exactly 12 drives; with any other count the imhere set is a plain copy
 * of the normal set.
 */
using System;
using System.Linq;

namespace IxmeRel
{
    // HDD_LED_INFO
    public class HddLedInfo
    {
        /// <summary>
        /// setError sets this in the normal set, the pattern sets it in the imhere set, and clear
        /// resets it to false.
        /// </summary>
        public bool error;

        public HddLedInfo()
        {
            clear();
        }

        public void clear()
        {
            error = false;
        }
    }

    public class HddLedStatusBuffer
    {
        /// <summary>
        /// Number of steps in the 12-drive sweep; scroll_imhere_pattern wraps imhere_position back
        /// to 0 when it reaches this.
        /// </summary>
        public const int IMHERE_PATTERN_COUNT = 6;

        private int hdd_count = 0;
        private HddLedInfo[] led_status_normal = null;
        private HddLedInfo[] led_status_imhere = null;
        /// <summary>
        /// Current sweep step, from 0 to IMHERE_PATTERN_COUNT - 1.
        /// </summary>
        private int imhere_position = 0;

        public HddLedStatusBuffer()
        {
            hdd_count = 0;
            imhere_position = 0;
        }

        public int Size
        {
            get
            {
                return hdd_count;
            }
        }

        /// <summary>
        /// Both properties return the live arrays, so a caller's changes to the flags go straight
        /// into this buffer.
        /// </summary>
        public HddLedInfo[] NormalStatus
        {
            get
            {
                return led_status_normal;
            }
        }

        public HddLedInfo[] ImhereStatus
        {
            get
            {
                return led_status_imhere;
            }
        }

        /// <summary>
        /// Calling init again replaces both arrays, which drops all earlier flags and restarts the
        /// sweep at step 0.
        /// </summary>
        public void init(int _hdd_count)
        {
            hdd_count = _hdd_count;

            led_status_normal = new HddLedInfo[hdd_count];
            for (int i = 0; i < hdd_count; i++)
            {
                led_status_normal[i] = new HddLedInfo();
            }

            led_status_imhere = new HddLedInfo[hdd_count];
            for (int i = 0; i < hdd_count; i++)
            {
                led_status_imhere[i] = new HddLedInfo();
            }

            clear_normal();
            reset_imhere_pattern();
        }


        public void clear_normal()
        {
            foreach (HddLedInfo info in led_status_normal)
            {
                info.clear();
            }
        }

        private void clear_imhere()
        {
            foreach (HddLedInfo info in led_status_imhere)
            {
                info.clear();
            }
        }

        private void copy_normal2imhere()
        {
            // Both arrays must have the same length, and init guarantees it.
            for (int i = 0; i < led_status_imhere.Count(); i++)
            {
                led_status_imhere[i].error = led_status_normal[i].error;
            }
        }

        public void reset_imhere_pattern()
        {
            clear_imhere();
            imhere_position = 0;
            set_imhere_pattern(imhere_position);
        }

        public void setError(int _loc, bool _on)
        {
            // Indices at or past Size are ignored, and only the normal set changes here.
            if (_loc < hdd_count)
            {
                led_status_normal[_loc].error = _on;
            }
        }

        private void set_imhere_pattern(int _pos)
        {
            // Because the normal set is copied first, a drive that is already in error stays lit
            // at every step, and the pattern can only add lit LEDs.
            copy_normal2imhere();

            if (hdd_count == 12)
            {
                switch (_pos)
                {
                    // Each step lights the group p, p+4, p+8. Steps 0 to 3 move forward and steps
                    // 4 and 5 come back: step 3 lights 3, 7 and 11, and step 4 lights 2, 6 and 10,
                    // so the light sweeps back and forth.
                    case 0:
                        led_status_imhere[0].error = true;
                        led_status_imhere[4].error = true;
                        led_status_imhere[8].error = true;
                        break;
                    case 1:
                        led_status_imhere[1].error = true;
                        led_status_imhere[5].error = true;
                        led_status_imhere[9].error = true;
                        break;
                    case 2:
                        led_status_imhere[2].error = true;
                        led_status_imhere[6].error = true;
                        led_status_imhere[10].error = true;
                        break;
                    case 3:
                        led_status_imhere[3].error = true;
                        led_status_imhere[7].error = true;
                        led_status_imhere[11].error = true;
                        break;
                    case 4:
                        led_status_imhere[2].error = true;
                        led_status_imhere[6].error = true;
                        led_status_imhere[10].error = true;
                        break;
                    case 5:
                        led_status_imhere[1].error = true;
                        led_status_imhere[5].error = true;
                        led_status_imhere[9].error = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public void scroll_imhere_pattern()
        {
            // With any other drive count the step does not advance and the imhere set is not
            // refreshed.
            if (hdd_count == 12)
            {
                imhere_position++;
                if (imhere_position >= IMHERE_PATTERN_COUNT)
                {
                    imhere_position = 0;
                }
                set_imhere_pattern(imhere_position);
            }
        }
    }
}
