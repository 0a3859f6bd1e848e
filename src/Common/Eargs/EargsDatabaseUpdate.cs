/*
 * Event argument types with no data, for database updates and timer ticks.
 */
using System;

namespace AlleRel.Common.Eargs
{
    public class EargsDatabaseUpdate
        : EventArgs
    {
        
        public EargsDatabaseUpdate()
        { }
    }

    // 时钟事件触发参数
    public class EargsTimeTick
        :EventArgs
    {
        public EargsTimeTick()
    	{}
    }
}
