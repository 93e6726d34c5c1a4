/*
 * Describes a rectangular cage panel in serialized form. It converts to a CagePanelConfiguration,
 * where the stored sizes are one less than the runtime sizes.
 */
namespace LevelLayoutEditor.Data
{
    [System.Serializable]
    public class SquarePanelInfo {
        #region Public Variables
        public int OriginRow;
        public int OriginCol;
        public int HorizontalSize;
        public int VerticalSize;
        public int Lives;
        public int Layer;
        public bool IsMagnetPriority;
        public int Variant;
        #endregion

        #region Public Interface
        public CagePanelConfiguration ToGameOject() {
            return new CagePanelConfiguration() {
                originRow = OriginRow,
                originColumn = OriginCol,
                horizontalSize = HorizontalSize + 1,
                verticalSize = VerticalSize + 1,
                lives = Lives,
                layer = Layer,
                isMagnetPriority = IsMagnetPriority,
                variant = Variant
            };
        }
        #endregion
    }
}
