/*
 * Groups the header item group and five header items, each built with an empty OID, and renders
 * them as an indented text dump.
 */
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class Header
	{
		public ItemGroup headerItemGroup = new ItemGroup("");

		public Item initialItem = new Item("");
		public Item DOBItem = new Item("");
		public Item SSNItem = new Item("");
		public Item treatingSiteItem = new Item("");
		public Item treatingDrItem = new Item("");

		public Header()
		{
		}

		public override string ToString()
		{			
			StringBuilder ret = new StringBuilder();

			ret.AppendLine (  "Header ItemGroup MetaData" );
			ret.AppendLine (  "   Header ItemGroup");
			ret.AppendLine (  "      "  + this.headerItemGroup.ToString());
			ret.AppendLine (  "   initial item");
			// Item.ToString spans several lines, so the six-space indent applies only to the first
			// line of each nested dump.
			ret.AppendLine (  "      "  + this.initialItem.ToString());
			ret.AppendLine (  "   DOB item");
			ret.AppendLine (  "      "  + this.DOBItem.ToString());
			ret.AppendLine (  "   SSN item");
			ret.AppendLine (  "      "  + this.SSNItem.ToString());
			ret.AppendLine (  "   Treating site item");
			ret.AppendLine (  "      "  + this.treatingSiteItem.ToString());
			ret.AppendLine (  "   Treating Physican item");
			ret.AppendLine (  "      "  + this.treatingDrItem.ToString());

			return ret.ToString();
		}
	}
}
