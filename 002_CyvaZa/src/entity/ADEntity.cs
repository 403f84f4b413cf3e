/*
 * Serializable list of ads, each with an id, an index, an image string and a url string.
 */
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{

    [Serializable]
    public class ADEntity : BaseEntity
    {
        public class ad
        {
            public virtual int Id { get; set; }

            public virtual int Index { get; set; }

            public virtual string Image { get; set; }

            public virtual string Url { get; set; }

        }


        public IList<ad> Ad { get; set; }
    }
}
