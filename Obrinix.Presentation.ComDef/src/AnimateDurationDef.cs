/*
 * Turns a requested animation length into a WPF Duration, checking the app-wide 3D background
 * animation setting on each call.
 */
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ComDef
{
   public class AnimateDurationDef
   {
       /// <summary>
       /// The usual fade length, in milliseconds.
       /// </summary>
       public const double Animation_Duration_300 = 300;

       public static System.Windows.Duration QuaryAnimateDuration(int millisec)
       {
           System.Windows.Duration duration;
           if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
           {
               duration = new System.Windows.Duration(System.TimeSpan.FromMilliseconds(millisec));
               return duration;
           }

           // When the setting is off, any request, such as 300, becomes 1 ms, so the animation
           // finishes almost at once.
           duration = new System.Windows.Duration(System.TimeSpan.FromMilliseconds(1));
           return duration;
       }
   }
}
