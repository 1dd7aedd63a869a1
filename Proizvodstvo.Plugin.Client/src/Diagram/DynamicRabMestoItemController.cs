/*
 * Drag controller for DynamicRabMestoDiagramItem. Move records the element's location before the
 * first step of a drag, and End checks whether the drop point lies in a RabZoneDiagramItem. A drop
 * on a different zone reassigns RabZone and records the placement in the tabel for today's date
 * and the current smena. A drop outside any zone moves the element back to where the drag began.
 */
using System.Drawing;
using System.Windows.Forms;
using Alneza.DiagramNet;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    class DynamicRabMestoItemController : RectangleController
    {
        /// <summary>
        /// Point.Empty means no drag is in progress; End resets it in the finally block so that
        /// each drag records its own start.
        /// </summary>
        private PointF startMovePoint = Point.Empty;

        public DynamicRabMestoItemController(BaseElement element)
            : base(element)
        {
            
        }


        public override void End()
        {
            base.End();
            try
            {
                if (startMovePoint != Point.Empty)
                {
                    ElementCollection list = el.Document.FindElements(el.Location);
                    foreach (object o in list)
                    {
                        if (o is RabZoneDiagramItem)
                        {
                            if ((el as DynamicRabMestoDiagramItem).RabZone != (o as RabZoneDiagramItem).RabZone)
                            {
                                (el as DynamicRabMestoDiagramItem).RabZone = (o as RabZoneDiagramItem).RabZone;
                                ((dynamic)Objects.TabelRow).SetRabMestoToTabel((el as DynamicRabMestoDiagramItem).RabMesto, (el as DynamicRabMestoDiagramItem).RabZone, Service.IxsafenDateTime.CurrentTime.Date, ((dynamic)Objects.Options).GetCurrentSmena());
                            }
                            (o as RabZoneDiagramItem).AfterUpdateData();
                            // The return still runs the finally block, so the start point is
                            // cleared here too.
                            return;
                        }
                    }
                    el.Location = startMovePoint;
                }
            }
            finally
            {
                startMovePoint = Point.Empty;
            }
        }

        public override void Start(PointF posStart)
        {
            base.Start(posStart);
        }

        public override bool CanMove
        {
            get
            {
                return true;
            }
        }

        public override void Move(PointF posCurrent)
        {
            // Only the first Move of a drag stores the start point, because later moves would
            // overwrite it with intermediate positions.
            if (startMovePoint == Point.Empty) startMovePoint = el.Location;
            base.Move(posCurrent);
        }
    }
}
