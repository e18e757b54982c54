/*
 * Estimates a recording size by taking a bitrate from a device's reserved-info bitrate table and
 * multiplying it by the duration. The static synchronous path uses the table the device's
 * recording schedule service already holds. The instance path requests the table asynchronously
 * and stores the request parameters in fields. It then finishes in EstimatedHandler, which
 * unsubscribes, computes the size, clears the fields and reports the result through
 * BitrateRetrieved. Because the parameters live in instance fields, a second call before the first
 * response arrives overwrites them.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ComDef
{
  /// <summary>
  /// CalculateEstimated
  /// </summary>
  public class CalculateEstimated : EventRaiserBase
  {
    private Obrinix.Presentation.ComDef.Utility.PresentationLog log = new Obrinix.Presentation.ComDef.Utility.PresentationLog( Obrinix.Common.Utility.LoggerConfig.ClientUi );

    #region 推定録画サイズ取得
    /// <summary>
    /// 推定録画サイズ取得（同期処理）
    /// </summary>
    /// <param name="ds">DeviceService</param>
    /// <param name="bct">BroadcastingType</param>
    /// <param name="componentType">componentType</param>
    /// <param name="quality">quality</param>
    /// <param name="duration">duration</param>
    /// <returns>size</returns>
    public static int SyncGetCalculateEstimatedSize( DeviceService ds, BroadcastingType bct, int componentType, int quality, int duration )
    {
			using ( var methodInOut = new MethodInOut( "[CalculateEstimated] GetCalculateEstimatedSize({0}, {1}, {2}, {3}, {4})", ( ds == null ) ? "null" : ds.Properties.Name, bct, componentType, quality, duration ) )
      {
        int size = 0;

        // A null device or service yields 0. A null ReservedInfoBitrate table is passed on, and
        // CalculateEstimatedSize decides the result.
        if ( ( ds != null ) && ( ds.RecordingScheduleService != null ) )
        {
          size = CalculateEstimatedSize( ds.Properties.DeviceType, ds.RecordingScheduleService.ReservedInfoBitrate, bct, componentType, quality, duration );
        }
        methodInOut.Result( size.ToString() );
        return size;
      }
    }
    #endregion

    #region メンバ変数
    private DeviceService deviceService;

    private BroadcastingType bctValue;
    private int componentTypeValue;
    private int qualityValue;
    private int durationValue;
    #endregion

    #region Event
    /// <summary>回線指定のビットレートの取得後に通知する。</summary>
    public event EventHandler<AsyncEventWithDataArgs<object>> BitrateRetrieved;
    #endregion


    #region Publicメソッド

    /// <summary>
    /// 予約情報ビットレートテーブルを取得する。
    /// </summary>
    public void GetCalculateEstimatedSize( DeviceService ds, BroadcastingType bct, int componentType, int quality, int duration )
    {
      using ( MethodInOut methodInOut = new MethodInOut( "[CalculateEstimated] GetCalculateEstimatedSize({0}, {1}, {2}, {3}, {4})", ( ds == null ) ? "null" : ds.Properties.Name, bct, componentType, quality, duration ) )
      {
        // When the device is not connected, listeners still receive BitrateRetrieved, but with
        // null data, so they get a reply either way.
        if ( !ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected( ds ) )
        {
          methodInOut.Info( "root (ds == null || ds.Properties.IsOnline == false)" );
          FireEvent( BitrateRetrieved, new AsyncEventWithDataArgs<object>( null, null ) );
          return;
        }

        this.log.Info( "GetCalculateEstimatedSize in", this );
        this.log.Info( string.Format( "DeviceService :{0}\n BroadcastingType: {1}\n componentType: {2}\n quality: {3}\n duration: {4}\n", ds.Properties.Name, bct, componentType, quality, duration ), this );

        // These are saved for EstimatedHandler, which runs when the asynchronous response arrives.
        // deviceService is kept so the handler can unsubscribe and read DeviceType.
        this.deviceService = ds;
        this.bctValue = bct;
        this.componentTypeValue = componentType;
        this.qualityValue = quality;
        this.durationValue = duration;

        // The handler is subscribed before the request is issued, so an early response is not
        // missed.
        ds.RecordingScheduleService.BitrateRetrieved += EstimatedHandler;

        ds.RecordingScheduleService.GetBitrateAsync( new ReservedInfoBitrateGetRequest() );

        this.log.Info( "GetCalculateEstimatedSize out", this );
        methodInOut.Result( "" );
      }
    }
    #endregion

    #region Privateメソッド

    /// <summary>
    /// 値をクリアする
    /// </summary>
    private void Clear()
    {

      this.bctValue = 0;
      this.componentTypeValue = 0;
      this.qualityValue = 0;
      this.durationValue = 0;
    }



    /// <summary>
    /// 推定録画サイズ取得
    /// </summary>
    /// <param name="obj">オブジェクト</param>
    /// <param name="events">ビットレートを設定するクラス</param>
    private void EstimatedHandler( object obj, AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse> events )
    {
      this.log.Info( "EstimatedHandler in", this );

      // Unsubscribing first means each request is handled once, and later responses from the
      // service no longer reach this instance.
      deviceService.RecordingScheduleService.BitrateRetrieved -= EstimatedHandler;

      // Uses the table delivered in the event data rather than the table stored on the service.
      int size = CalculateEstimatedSize( deviceService.Properties.DeviceType, events.Data, this.bctValue, this.componentTypeValue, this.qualityValue, this.durationValue );
      Clear();

      this.log.Info( string.Format( "size : {0}", size ), this );
      this.log.Info( "EstimatedHandler out", this );

      // Data carries the int size here, or null from the offline path in
      // GetCalculateEstimatedSize.
      FireEvent( BitrateRetrieved, new AsyncEventWithDataArgs<object>( size, null ) );
    }

    /// <summary>
    /// 予約情報ビットレートよりビットレートを取得し推定録画サイズを算出
    /// </summary>
    /// <param name="deviceType">DeviceType</param>
    /// <param name="bitrateTable">ReservedInfoBitrateGetResponse</param>
    /// <param name="bct">BroadcastingType</param>
    /// <param name="componentType">componentType</param>
    /// <param name="quality">quality</param>
    /// <param name="duration">duration</param>
    /// <returns>一つのストリームの推定サイズ(Kbyte)</returns>
    private static int CalculateEstimatedSize( DeviceType deviceType, ReservedInfoBitrateGetResponse bitrateTable, BroadcastingType bct, int componentType, int quality, int duration )
    {
			using ( var methodInOut = new MethodInOut( "[CalculateEstimated] CalculateEstimatedSize({0}, {1}, {2}, {3}, {4}, {5})", deviceType, ( bitrateTable == null ) ? "null" : bitrateTable.ToString(), bct, componentType, quality, duration ) )
      {

        int size = 0;

        // The size is computed only when a table exists and quality and duration are nonzero,
        // except for EXT_REC devices, which compute even with a null table or zero values.
        // Otherwise the result is 0. For example, a selected bitrate of 2000 with a duration of 60
        // gives 120000.
        if ( ( bitrateTable != null && quality != 0 && duration != 0 ) || ( deviceType == DeviceType.EXT_REC ) )
        {
          //サイズを計算
          size = OBRINIXUtil.SpecifyBitrate( deviceType, bitrateTable, bct, componentType, quality ) * duration;
        }

        methodInOut.Result( size.ToString() );
        return size;
      }
    }
    #endregion
  }
}
