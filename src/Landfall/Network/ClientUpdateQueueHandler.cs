/*
 * Buffers incoming Photon events and hands them, oldest first, to the handler given at
 * construction when Run drains the queue. If events pile up to a threshold between runs, the whole
 * backlog is discarded instead.
 */
using System;
using System.Collections.Generic;
using Photon.Realtime;
using ExitGames.Client.Photon;


namespace Landfall.Network
{
    public class ClientUpdateQueueHandler
    {
        const int THRESHOLD_VALUE = 5;
        const float TICK_RATE = 1f;
        float m_RecieveRate = TICK_RATE;
        float m_TickCounter = 0;
        Queue<EventData> m_MsgQueue;
        Action<EventData> m_HandleAction;

        public ClientUpdateQueueHandler(Action<EventData> handleFunc)
        {
            m_HandleAction = handleFunc;
            m_MsgQueue = new Queue<EventData>();
        }

        /// <summary>
        /// When the count reaches THRESHOLD_VALUE, the queue is emptied, including the event just
        /// added: with 4 queued, a fifth leaves the queue at 0.
        /// </summary>
        public void Enque(EventData data)
        {
            m_MsgQueue.Enqueue(data);
            if(m_MsgQueue.Count >=THRESHOLD_VALUE)
            {
                m_MsgQueue.Clear();
                return;
            }
            



        }
        public void Run()
        {
            while(m_MsgQueue.Count > 0)
            {
                var dat = m_MsgQueue.Dequeue();
                m_HandleAction(dat);
            }
        }
    }
}
