/*
 * Keeps a first-in, first-out run of doubles with a running sum, so Average needs no loop. Pop
 * drops the oldest value, and Dequeue throws when the queue is empty.
 */
using System.Collections.Generic;

namespace Garsatra.Editor.Shapes
{
    class DistQueue
    {
        double sum;
        Queue<double> queue;

        public double Average
        {
            get { return this.sum / this.queue.Count; }
        }

        public DistQueue()
        {
            this.queue = new Queue<double>();
        }

        public void Push(double item)
        {
            this.queue.Enqueue(item);
            this.sum += item;
        }

        public void Pop()
        {
            double item = this.queue.Dequeue();
            this.sum -= item;
        }
    }
}
