/*
 * Table settings with no fields of their own; Clone returns a shallow MemberwiseClone copy.
 */
namespace LorlaRix.GUI
{
    public class TableConfig : ControlConfig
    {
        public TableConfig()
            : base()
        {
        }

        public override ControlConfig Clone()
        {
            TableConfig oTableConfig = (TableConfig)this.MemberwiseClone();

            return oTableConfig;
        }
    }
}
