/*
 * Plain record pairing an integer Id with Text, marked Serializable.
 */
using System;

namespace webapi2.api
{
    [Serializable]
    class SomeClass
    {
        public int Id;
        public string Text;
    }
}
