/*
 * A Dictionary under another name, adding no members.
 */
using System.Collections.Generic;

namespace Nova
{
    public class Map<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
