/*
 * Stores per-app notification settings keyed by package name, so each package has at most one row.
 */
using SQLite;
using System;

namespace Briteren.Protocol
{   
    public class NotifyApp
    {
        [PrimaryKey]
        public string packname { get; set; }
        public Boolean off { get; set; }
        public String icon { get; set; } //base64
        public String name { get; set; }
    }
}
