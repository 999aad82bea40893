/*
 * Constants for dotted key paths into VM tables; the WorldVM_ names point into the world VM's rule
 * and stage tables.
 */
using UniRx;
using YamlDotNet.Serialization;

namespace MazeWalker
{
public class VmPath
{
  public const string WorldVM_Rule_ControlPresetButtons = "rule.control.preset_buttons";
  public const string WorldVM_Rule_ControlEnableUseItem = "rule.control.enable_use_item_control";
  public const string WorldVM_Rule_ControlEnableOther = "rule.control.enable_other_control";
  public const string WorldVM_Rule_MapchipConvertTable = "rule.mapchip.convert_table";
  public const string WorldVM_Rule_ItemTale = "rule.item_table";
  
  public const string WorldVM_Stage_MazeMap = "stage.maze.map";
  public const string WorldVM_Stage_WalkerPos = "stage.walker.pos";

  /// <summary>
  /// WalkerMap and WalkerEnterable read several of these walker keys, such as walker.map and
  /// walker.enterable_mapchip, through literal strings equal to these values.
  /// </summary>
  public const string Walker_Actions = "walker.actions";
  public const string Walker_CurrentMapchip = "walker.current_mapchip";
  public const string Walker_EnterableMapchip = "walker.enterable_mapchip";
  public const string Walker_Inventory = "walker.inventory";
  public const string Walker_Map = "walker.map";
  public const string Walker_ProwlerMapchip = "walker.prowler_mapchip";
  public const string Walker_View = "walker.view";
}
}
