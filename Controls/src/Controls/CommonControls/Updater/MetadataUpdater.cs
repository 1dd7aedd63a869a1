/*
 * Declares MetadataUpdater, a public class with no members.
 */
namespace Calculation.Controls.CommonControls.Updater {

    public class MetadataUpdater {
    }
}
