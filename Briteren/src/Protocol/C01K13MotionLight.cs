/*
 * Stores a motion-light on/off flag; Id is a plain primary key, so callers set it.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{    
    public class C01K13MotionLight
    {
        [PrimaryKey]
        public int Id { get; set; }
        public Boolean OnOff { get; set; }
    }
}
