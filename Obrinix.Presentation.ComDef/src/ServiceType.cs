/*
 * Numeric service-type codes for broadcast services, one name per code; the enum is internal, so
 * only this assembly can use it.
 */
namespace Obrinix.Presentation.ComDef
{
    internal enum ServiceType
    {
        /// <summary>
        /// The codes are sparse: 0x03 to 0x07, 0x09 to 0xA0 and 0xAD to 0xBF have no member, so
        /// casting those numbers gives an unnamed value.
        /// </summary>
        Notdefined = 0x00,
        Digital_television_service = 0x01,
        Digital_audio_service_0x7F = 0x02,
        Service_provider_defined = 0x08,
        Special_video_service = 0xA1,
        Special_audio_service = 0xA2,
        Special_data_service = 0xA3,
        Engineering_service = 0xA4,
        Promotion_video_service = 0xA5,
        Promotion_audio_service = 0xA6,
        Promotion_data_service = 0xA7,
        Data_service_for_accumulation_in_advance = 0xA8,
        Data_service_exclusive_for_accumulation = 0xA9,
        Book_mark_list_service = 0xAA,
        Server_type_simultaneous_service = 0xAB,
        Independent_file_service = 0xAC,
        Data_service = 0xC0
    }
}
