/*
 * Contract for sharing a link with a hashtag, or a FitnessActivity as run, bike, walk or other
 * content.
 */
using System;
using BravoLia.Commons.Models;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IFacebookManager
    {
        /// <summary>
        /// The hashtag defaults to an empty string when the caller omits it.
        /// </summary>
        void ShareLinkContent(Uri uri, string hashtag = "");

        void ShareOpenGraphRunContent(FitnessActivity activity);

        void ShareOpenGraphBikeContent(FitnessActivity activity);

        void ShareOpenGraphWalkContent(FitnessActivity activity);

        void ShareOpenGraphOtherContent(FitnessActivity activity);
    }
}
