/*
 * One client's shared-control assignment: its address, name and the controls it holds.
 */
using System.Collections.Generic;
using System.Net;

namespace WelmeZo
{
    public class SCControlInfo
    {
        public IPAddress ClientIP { get; set; }

        public string Name { get; set; }

        public List<SCControlType> ControlsList { get; } = new List<SCControlType>();

        /// <summary>
        /// "SCControl#" followed by each control's integer value and a comma, including after the
        /// last. An empty list gives just the prefix.
        /// </summary>
        public string MessageString
        {
            get 
            {
                string ret = "SCControl#";

                foreach (var item in ControlsList)
                    ret += (int)item + ",";

                return ret;
            }
        }
    }
}
