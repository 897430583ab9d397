using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace RalvedorGrant.Net.Dhcp
{
    [Serializable()]
    [DebuggerDisplay("Count = {Count}")]
    public class DhcpOptionCollection : Dictionary<DhcpTypes.DhcpMessageOption, object>
    {
        #region Constructors

        public DhcpOptionCollection()
        {
        }

        #endregion

        #region Accessors

        public new object this[DhcpTypes.DhcpMessageOption option]
        {
            get
            {
                object value = null;

                lock (this)
                {
                    if (ContainsKey(option))
                    {
                        value = base[option];
                    }
                    else
                    {
                        value = null;
                    }
                }

                return value;
            }
            set
            {
                lock (this)
                {
                    if (ContainsKey(option))
                    {
                        if (value != null)
                        {
                            base[option] = value;
                        }
                        else
                        {
                            Remove(option);
                        }
                    }
                    else if (value != null)
                    {
                        Add(option, value);
                    }
                }
            }
        }

        #endregion
    }
}
