using System.Windows;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// メッセージ表示ボタン定義
    /// </summary>
    public enum HDDMsgBoxBtn
    {
        /// <summary>OKボタン</summary>
        HDDMsgBoxBtn_Ok,
        /// <summary>CANCELボタン</summary>
        HDDMsgBoxBtn_Cancel,
        /// <summary>OKCANCELボタン</summary>
        HDDMsgBoxBtn_OkCancel,
        /// <summary>YESボタン</summary>
        HDDMsgBoxBtn_Yes,
        /// <summary>NOボタン</summary>
        HDDMsgBoxBtn_No,
        /// <summary>YESNOボタン</summary>
        HDDMsgBoxBtn_YesNo,
    }

    /// <summary>
    /// メッセージ表示のイメージ定義
    /// </summary>
    public enum HDDMsgBoxImg
    {
        /// <summary>エラー用</summary>
        HDDMsgBoxImg_Error,
        /// <summary>注意用</summary>
        HDDMsgBoxImg_Warning,
        /// <summary>疑問用</summary>
        HDDMsgBoxImg_Question,
        /// <summary>情報用</summary>
        HDDMsgBoxImg_Info,
        /// <summary>新エラー用</summary>
        HDDMsgBoxImg_Error_NEW,
        /// <summary>新注意用</summary>
        HDDMsgBoxImg_Warning_NEW
    }

    /// <summary>
    /// メッセージ表示の戻り値定義
    /// </summary>
    public enum HDDMsgBoxResult
    {
        /// <summary>OK</summary>
        HDDMsgBoxRes_Ok,
        /// <summary>キャンセル</summary>
        HDDMsgBoxRes_Cancel,
        /// <summary>はい</summary>
        HDDMsgBoxRes_Yes,
        /// <summary>いいえ</summary>
        HDDMsgBoxRes_No,
    }

    /// <summary>
    /// メッセージボックス
    /// </summary>
    public class HDDMsgBox
    {
        /// <summary>
        /// メッセージを表示する
        /// </summary>
        /// <param name="content">メッセージコンテンツ</param>
        /// <param name="cation"> キャプション</param>
        /// <param name="btn">ボタン</param>
        /// <param name="img">イメージ</param>
        /// <param name="owner">オーナー。省略するとnull</param>
        /// <returns>メッセージ表示の戻り値</returns>
        public static HDDMsgBoxResult Show(string content, string cation, HDDMsgBoxBtn btn, HDDMsgBoxImg img, Window owner = null)
        {

            // The dialog builds its buttons and icon from btn and img; the combined values such as
            // OkCancel give two buttons.
            HDDMessageDialog messagebox = new HDDMessageDialog(content, cation, btn, img);

            // Without an owner the dialog is not tied to a parent window, so it may appear apart
            // from the window that raised it.
            if (owner != null)
            {
                messagebox.Owner = owner;
            }
            // ShowDialog blocks until the dialog closes, so MsgBoxReslut is read only after the
            // user has answered.
            messagebox.ShowDialog();

            // The result comes from the dialog's own property, so closing it without a button
            // gives whatever value that property holds at that time.
            return messagebox.MsgBoxReslut;
        }
        public HDDMsgBox()
        {
        }
    }
}
