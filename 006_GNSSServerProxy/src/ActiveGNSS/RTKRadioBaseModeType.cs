/*
 * Radio base modes as sequential numbers, not bit flags. The first three members take 0, 1 and 2,
 * and the explicit reset to 0 on TrimTalkv1_4800 makes the next three reuse those values, so each
 * such pair is one value under two names.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTK Radio base mode type enum
    /// </summary>
    public enum RTKRadioBaseModeType
    {
        RTKRadioBaseModeType_TT450s_4800,
        RTKRadioBaseModeType_TT450s_9600,
        RTKRadioBaseModeType_TTII_4800,
        /// <summary>
        /// Numbering restarts here: TrimTalkv1_4800 = 0 equals TT450s_4800, TrimTalkv1_9600 = 1
        /// equals TT450s_9600, and TrimTalkII_4800 = 2 equals TTII_4800. A switch can't list both
        /// names of a pair as separate cases, and converting 0 to a name may yield either one.
        /// </summary>
        RTKRadioBaseModeType_TrimTalkv1_4800 = 0,
        RTKRadioBaseModeType_TrimTalkv1_9600,
        RTKRadioBaseModeType_TrimTalkII_4800,
        /// <summary>
        /// Values continue one per line from 3 here up to 45 for the last member.
        /// </summary>
        RTKRadioBaseModeType_TrimMarkv3_19200,
        RTKRadioBaseModeType_TrimMarkv3_9600,
        RTKRadioBaseModeType_TrimTalkv1_16000,
        RTKRadioBaseModeType_TrimTalkv1_8000,
        RTKRadioBaseModeType_SATEL_9600_EC_Off_FEC_On,
        RTKRadioBaseModeType_SATEL_9600_EC_Off_FEC_Off,
        RTKRadioBaseModeType_PCC_FST_9600_FEC_Off,
        RTKRadioBaseModeType_PCC_FST_9600_FEC_On,
        RTKRadioBaseModeType_PCC_EOT_4800,
        RTKRadioBaseModeType_PCC_EOT_4800_Scrambling_Off,
        RTKRadioBaseModeType_PCC_EOT_4800_FEC_Off,
        RTKRadioBaseModeType_PCC_EOT_4800_Scrambling_Off_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_EC_On_FEC_On,
        RTKRadioBaseModeType_SATEL_9600_CRC16_FEC_On,
        RTKRadioBaseModeType_SATEL_9600_EC_Off_Whitening_FEC_On,
        RTKRadioBaseModeType_SATEL_9600_EC_On_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_CRC16_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_EC_Off_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_EC_On_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_CRC16_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_19200_EC_On_FEC_On,
        RTKRadioBaseModeType_SATEL_19200_CRC16_FEC_On,
        RTKRadioBaseModeType_SATEL_19200_EC_Off_Whitening_FEC_On,
        RTKRadioBaseModeType_SATEL_19200_EC_On_Whitening_FEC_On,
        RTKRadioBaseModeType_SATEL_19200_CRC16_Whitening_FEC_On,
        RTKRadioBaseModeType_SATEL_19200_EC_On_FEC_Off,
        RTKRadioBaseModeType_SATEL_19200_CRC16_FEC_Off,
        RTKRadioBaseModeType_SATEL_19200_EC_Off_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_19200_EC_On_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_19200_CRC16_Whitening_FEC_Off,
        RTKRadioBaseModeType_TrimTalkv1_AutoRxO,
        RTKRadioBaseModeType_TrimTalkv2_19200,
        RTKRadioBaseModeType_TrimTalkv2_9600,
        RTKRadioBaseModeType_TrimTalkv2_4800,
        RTKRadioBaseModeType_TrimTalkv2_AutoRxO,
        RTKRadioBaseModeType_PCC_FST_9600_Whitening_FEC_On,
        RTKRadioBaseModeType_PCC_FST_9600_Whitening_FEC_Off,
        RTKRadioBaseModeType_PCC_FST_19200_Whitening_FEC_On,
        RTKRadioBaseModeType_PCC_FST_192600_Whitening_FEC_Off,
        RTKRadioBaseModeType_SATEL_9600_FEC_On_AutoRx,
        RTKRadioBaseModeType_SATEL_19200_FEC_On_AutoRx,
        RTKRadioBaseModeType_SATEL_9600_FEC_Off_AutoRx,
        /// <summary>
        /// Inserting a member anywhere above shifts every later value by one, changing what stored
        /// or transmitted numbers mean.
        /// </summary>
        RTKRadioBaseModeType_SATEL_19200_FEC_Off_AutoRx
    }
}
