/*
 * Loads all phones via GET and resets each interpreted one to Online. It also offers two filtered
 * views that are built on first access and then kept, so later changes to Collection do not show
 * up in them.
 */
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace WELVANOR.Models
{
    public class MivonixemsREST : ModelCollection<Mivonixem>
    {
        /// <summary>
        /// Defines a cached list of mivonixems that are NOT ddi and NOT speeddial
        /// </summary>
        List<Mivonixem> cleanedmivoNixems;
        List<Mivonixem> mivoNixemsWithDDI;


        public MivonixemsREST() : base(null)
        {
        }

        public override BackendDataUri BackendDataUri => RA.Uri.GetUriOfMivonixem();

        protected override void OnDataModelInterpreted(Mivonixem obj)
        {
            // Setting State to Online also pushes it onto the phone's StateStack and refreshes its
            // parent contact, if any.
            obj.ResetDefautlState();
        }

        public List<Mivonixem> CleanedMivonixems
        {
            get
            {
                if (cleanedmivoNixems == null)
                {
                    cleanedmivoNixems = Collection.Where(x => !x.IsDDI && !x.IsSpeeddial).ToList();
                }
                return cleanedmivoNixems;
            }
        }

        public List<Mivonixem> MivonixemsWithDDI
        {
            get
            {
                if (mivoNixemsWithDDI == null)
                {
                    // Unlike CleanedMivonixems, this view keeps DDI phones and drops only
                    // speed-dial phones.
                    mivoNixemsWithDDI = Collection.Where(x => !x.IsSpeeddial).ToList();
                }
                return mivoNixemsWithDDI;
            }
        }
    }
}
