/*
 * Defines integer identifiers for protocol messages, grouped in bands by hundreds: firmware update
 * at 0 and 1, set commands from 100, get queries from 200, control commands from 300, device
 * control from 400, data sync from 500, device uploads from 600, history transfers from 700 and
 * clock messages from 800. Members are plain constants, so a cast converts each to its number and
 * back.
 */
namespace Briteren.Protocol
{
    /// <summary>
    /// The underlying type is int by default. Bands leave gaps, such as 133 to 199. Casting an int
    /// that matches no member still gives a MsgID value without error, so code reading raw numbers
    /// cannot rely on the cast alone to reject unknown ids.
    /// </summary>
    public enum MsgID
    {
        msg_firmware_update_other = 0,
        msg_firmware_update_app = 1,
        /// <summary>
        /// 0x64 is 100, the first set command, so the decimal values that follow continue the run
        /// at 101.
        /// </summary>
        msg_set_time = 0x64,
        msg_set_clock = 101,
        msg_set_goal = 102,
        msg_set_user_information = 103,
        msg_set_unit = 104,
        msg_set_sedentary_reminder = 105,
        msg_set_anti_lost_reminder = 106,
        msg_set_anti_lost_reminder_parameter = 107,
        msg_set_hand_right_and_left = 108,
        msg_set_phone_operating_system = 109,
        msg_set_notification_reminder_switch = 110,
        msg_set_heart_rate_alarm = 111,
        msg_set_heart_rate_monitoring_mode = 112,
        msg_set_find_phone_switch = 113,
        msg_set_reset = 114,
        msg_set_not_disturb_mode = 115,
        msg_set_ancs_switch = 116,
        msg_set_aerobic_coach = 117,
        msg_set_language = 118,
        msg_set_wrist_raise_screen_switch = 119,
        msg_set_display_brightness = 120,
        msg_set_skin_tone = 121,
        msg_set_blood_pressure_range = 122,
        msg_set_bt_name = 123,
        msg_set_sensor_hz = 124,
        msg_set_idle_style = 125,
        msg_set_sleep_remind = 126,
        msg_set_data_grab = 127,
        msg_set_blood_mode = 128,
        msg_set_sleep = 129,
        msg_find_device = 130,
        msg_set_watch = 131,
        msg_heartbeat = 132,
        msg_get_device_info = 200,
        msg_get_support = 201,
        msg_get_device_mac_address = 202,
        /// <summary>
        /// 0xcb is 203, which keeps the get band consecutive between 202 and 204.
        /// </summary>
        msg_get_device_name_or_model_information = 0xcb,
        msg_get_device_function_switch_status = 204,
        msg_get_current_heart_rate = 205,
        msg_get_current_blood_pressure = 206,
        msg_get_user_configuration = 207,
        msg_get_device_log = 208,
        msg_get_basic_device_functions = 209,
        msg_get_heart_right_pos = 210,
        msg_get_display_and_font_size = 211,
        msg_get_current_sport_data = 212,
        msg_get_history_record_info = 213,
        msg_ctrl_find = 300,
        msg_ctrl_heart = 301,
        msg_ctrl_blood_pressure_switch = 302,
        msg_ctrl_blood_pressure_calibration = 303,
        msg_ctrl_app_exit = 304,
        msg_ctrl_youyang_switch = 305,
        msg_ctrl_bind_device = 306,
        msg_ctrl_unbind_device = 307,
        /// <summary>
        /// 0x134 is 308 and 0x135 is 309, filling the control band between 307 and 310.
        /// </summary>
        msg_ctrl_information = 0x134,
        msg_ctrl_data_upload = 0x135,
        msg_ctrl_query_sampling = 310,
        msg_ctrl_waveform_upload = 311,
        msg_ctrl_motion_mode_switch = 312,
        msg_ctrl_weather_information = 313,
        msg_ctrl_camera_photo = 314,
        msg_ctrl_heart_rate_switch = 315,
        msg_ctrl_blood_oxygen_test_switch = 316,
        msg_ctrl_respiration_rate_test_switch = 317,
        msg_ctrl_today_weather_information_data = 318,
        msg_ctrl_tomorrow_weather_infomation_data = 319,
        msg_ctrl_device_realtime_data = 320,
        msg_ctrl_health_warnning = 321,
        msg_ctrl_power_off_to_travel = 322,
        msg_ctrl_measure_temperature = 323,
        msg_device_ctrl_find = 400,
        msg_device_ctrl_anti_lost = 401,
        msg_device_ctrl_call = 402,
        msg_device_ctrl_photo = 403,
        msg_device_ctrl_music = 404,
        msg_device_ctrl_photo_preview = 405,
        msg_sync_data_switch = 500,
        msg_sync_data_motion = 501,
        msg_sync_data_historical_motion = 502,
        msg_sync_data_sleep = 503,
        msg_sync_data_historical_sleep = 504,
        msg_sync_data_heart = 505,
        msg_sync_data_historical_heart = 506,
        msg_sync_data_blood_pressure = 507,
        msg_sync_data_historical_blood_pressure = 508,
        /// <summary>
        /// 0x20d is 525 and 0x20e is 526, leaving 509 to 524 unused in the sync band.
        /// </summary>
        msg_sync_data_app_notify = 0x20d,
        msg_sync_data_app_notify_data = 0x20e,
        /// <summary>
        /// The delete ids run from 0x234 (564) to 0x238 (568).
        /// </summary>
        msg_sync_data_delete_motion = 0x234,
        msg_sync_data_delete_sleep = 0x235,
        msg_sync_data_delete_heart = 0x236,
        msg_sync_data_delete_blood_pressure = 0x237,
        msg_sync_data_delete_historical = 0x238,
        msg_device_upload_smc = 600,
        /// <summary>
        /// The hex values here are 601, 603 and 604 through 609, so together with the decimal
        /// members the upload band runs without a gap from 600 to 612.
        /// </summary>
        msg_device_upload_heart = 0x259,
        msg_device_upload_blood_oxygen = 602,
        msg_device_upload_blood_pressure = 0x25b,
        msg_device_upload_photo_wave = 0x25c,
        msg_device_upload_ecg_wave = 0x25d,
        msg_device_upload_motion_mode = 0x25e,
        msg_device_upload_breathe = 0x25f,
        msg_device_upload_sensor = 0x260,
        msg_device_upload_ambient_light = 0x261,
        msg_device_upload_miscel = 610,
        msg_device_upload_temperature = 611,
        msg_device_upload_motion_today = 612,
        /// <summary>
        /// 0x274 is 628 and 0x275 is 629.
        /// </summary>
        msg_sync_data_device_block = 0x274,
        msg_sync_data_app_block = 0x275,
        msg_history_get_data_by_type = 700,
        msg_history_get_data_by_index = 701,
        msg_history_get_data_by_timestamp = 702,
        msg_history_send_data = 703,
        msg_history_send_chk = 704,
        msg_history_del_by_index = 705,
        msg_history_del_by_timestamp = 706,
        /// <summary>
        /// 0x321 is 801, so the clock band runs from 801 to 809 with no member at 800.
        /// </summary>
        msg_clock_info = 0x321,
        msg_clock_data = 802,
        msg_clock_event = 803,
        msg_clock_anim = 804,
        msg_clock_view = 805,
        msg_clock_json = 806,
        msg_clock_str = 807,
        msg_clock_sty = 808,
        msg_clock_del = 809,
        /// <summary>
        /// 810 is one above 809, the highest other member, so every other id here is smaller than
        /// it.
        /// </summary>
        msg_id_max = 810
    }
}
