/*
 * Constructing the class creates a PbxTapier and calls its Connect method with three fixed string
 * arguments.
 */
using PbxTapi;
using System.Windows.Forms;

namespace TelsaTo
{
    public class TapiForm
    {
        private PbxTapier pbxTapier;
        public TapiForm()
        {
            pbxTapier = new PbxTapier();
            if (pbxTapier.Connect("20", "tspNEC", ""))
            {

            }
        }
    }
}
