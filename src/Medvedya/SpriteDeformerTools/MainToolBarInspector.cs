/*
 * Lists the editing modes a sprite deformer toolbar can switch between.
 */
namespace Medvedya.SpriteDeformerTools
{
    public enum MainToolBarInspector
    {
        STANDART = 0,
        EDIT_VERTICS = 1,
        EDIT_BOUNDS = 2,
        EDIT_COLOR = 3
    }
}
