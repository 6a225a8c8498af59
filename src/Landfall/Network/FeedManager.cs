/*
 * Keeps a list of timed feed messages and expires them each frame. Update ticks every message's
 * Life down by the frame time and removes any whose Life has reached zero or below. FeedUpdated
 * runs after every add and every removal. The list is created in Awake, so AddMessage only works
 * once Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.Network
{
    public class FeedMessage
    {
        public string Message { get; private set; }

        public float Life { get; private set; }

        public FeedMessage(string msgBody)
        {



        }

        /// <summary>
        /// Lowers Life by the elapsed time passed in. The caller decides when Life has run out.
        /// </summary>
        public void Tick(float tick)
        {
            Life -= tick;
        }
    }
    public class FeedManager : MonoBehaviour
    {
        private const float FEED_MSG_LIFE = 5;
        private List<FeedMessage> m_FeedMessages;
        [SerializeField] private Transform m_FeedGrid;

        private void Awake()
        {
            m_FeedMessages = new List<FeedMessage>();
        }

        private void Update()
        {
            TickFeed();
        }

        private void TickFeed()
        {
            // Walks backwards so that removing the current entry does not shift an entry that has
            // not been visited yet into the slot just checked.
            for (int i = m_FeedMessages.Count - 1; i >= 0; i--)
            {
                var fm = m_FeedMessages[i];
                fm.Tick(Time.deltaTime);
                // A message whose Life is exactly zero also counts as expired.
                if (fm.Life <= 0)
                    RemoveMessage(fm);
            }
        }

        private void RemoveMessage(FeedMessage msg)
        {
            m_FeedMessages.Remove(msg);
            FeedUpdated();
        }

        /// <summary>
        /// Wraps the text in a new FeedMessage and appends it, so the newest message is always last
        /// in the list.
        /// </summary>
        public void AddMessage(string newMsg)
        {
            var message = new FeedMessage(newMsg);
            m_FeedMessages.Add(message);
            FeedUpdated();
        }

        private void FeedUpdated()
        {
            foreach (var feedMessage in m_FeedMessages)
            {
               
            }
        }
    }
}
