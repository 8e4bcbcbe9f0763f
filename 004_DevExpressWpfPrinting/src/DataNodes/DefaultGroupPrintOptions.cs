/*
 * Supplies fixed group print options: each getter returns false or the default GroupUnion value,
 * and each setter throws NotSupportedException, so these settings can be read but never changed
 * through this class.
 */
using System;
using DevExpress.XtraPrinting.DataNodes;

namespace DevExpress.Wpf.Printing.DataNodes {
    class DefaultGroupPrintOptions : IGroupPrintOptions {
        public bool PageBreakAfter {
            get { return false; }
            set { throw new NotSupportedException(); }
        }
        public bool PageBreakBefore {
            get { return false; }
            set { throw new NotSupportedException(); }
        }
        public bool RepeatHeaderEveryPage {
            get { return false; }
            set { throw new NotSupportedException(); }
        }
        public GroupUnion Union {
            get { return default(GroupUnion); }
            set { throw new NotSupportedException(); }
        }
    }
}
