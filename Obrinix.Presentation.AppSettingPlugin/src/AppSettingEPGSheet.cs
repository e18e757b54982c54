/*
 * Declares an empty sheet type holding only a parameterless constructor, with no state.
 */
namespace Obrinix.Presentation.AppSettingPlugin {
    public class AppSettingEPGSheet {
        public AppSettingEPGSheet() {
        }
    }
}
