/*
 * Holds a device's display name, search identifier and icon path as a serializable data contract,
 * plus a selection flag that a bound view can track. Only IsSelected raises PropertyChanged; the
 * other three properties change silently. The constructor puts in a fixed image under the
 * application base directory when no icon path is given.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace Obrinix.Presentation.ComDef
{
  [DataContract]
  public class BraviaDevice : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    private string _deviceName = String.Empty;
    private string _deviceId = String.Empty;
    private string _iconDirect = String.Empty;

    /// <summary>
    /// 表示する文字列
    /// </summary>
    [DataMember]
    public string DeviceName
    {
      get { return this._deviceName; }
      set { this._deviceName = value; }
    }

    /// <summary>
    /// 実際に検索するための文字列（外部の半角英数字で設定する必要がある）
    /// </summary>
    [DataMember]
    public string DeviceId
    {
      get { return this._deviceId; }
      set { this._deviceId = value; }
    }

    /// <summary>
    /// アイコンファイルパス
    /// </summary>
    [DataMember]
    public string IconDirect
    {
      get { return this._iconDirect; }
      set { this._iconDirect = value; }
    }

    /// <summary>
    /// This field has no DataMember attribute, so the selection state is left out of serialization.
    /// </summary>
    private bool _IsSelected;

    public bool IsSelected
    {
      get { return this._IsSelected; }
      set
      {
        this._IsSelected = value;

        // The event is raised on every set, even when the value does not change.
        if ( this.PropertyChanged != null )
        {
          PropertyChanged( this, new PropertyChangedEventArgs( "IsSelected" ) );
        }
      }
    }

    public BraviaDevice( string deviceName, string deviceId, string iconDirect, bool isSelected = false )
    {
      this.DeviceName = deviceName;
      this.DeviceId = deviceId;
      this.IconDirect = iconDirect;

      // Both null and empty icon paths fall back to the default image.
      if ( String.IsNullOrEmpty( this.IconDirect ) )
      {
        //アイコンパスが設定されていなかったら専用フォルダの画像を使用する
        this.IconDirect = AppDomain.CurrentDomain.BaseDirectory + "DTCPIP_SDK\\LRG.jpg";
      }

      this.IsSelected = isSelected;
    }
  }
}
