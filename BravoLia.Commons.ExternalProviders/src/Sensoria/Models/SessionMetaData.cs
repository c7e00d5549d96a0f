/*
 * Carries the descriptive details of a session, such as title, description, surface, tags and a
 * foot profile, and joins the tags into a single string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class SessionMetaData
    {
        /// <summary>
        /// A new instance starts with an empty tag list, a fresh random LocalId and an empty
        /// FootProfile, so these begin non-null.
        /// </summary>
        public SessionMetaData()
        {
            Tags = new List<string>();
            LocalId = Guid.NewGuid();
            FootProfile = new FootProfile();
        }

        public Guid LocalId { get; set; }

        public short? SurfaceId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public List<string> Tags { get; set; }

        public FootProfile FootProfile { get; set; }

        /// <summary>
        /// Joins Tags with semicolons and adds no trailing separator. For example, the tags "run"
        /// and "trail" give "run;trail", and an empty list gives an empty string.
        /// </summary>
        public string TagsString
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();

                bool isFirst = true;

                foreach (string tag in Tags)
                {
                    // The separator goes before every tag except the first.
                    if (false == isFirst)
                        stringBuilder.Append(";");
                    else
                        isFirst = false;

                    stringBuilder.Append(tag);
                }

                return stringBuilder.ToString();
            }
        }
    }
}
