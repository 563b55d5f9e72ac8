/*
 * Queue that drops its oldest item whenever EnqueueWithLimit pushes Count past the construction
 * size; plain Enqueue ignores the limit.
 */
using System.Collections.Generic;

public class CircularQueue<Type> : Queue<Type> {
	public CircularQueue(int size) : base(size) {
		maxSize = size;
	}

	public int maxSize {
		get;
		private set;
	}

	public void EnqueueWithLimit(Type element) {
		base.Enqueue(element);
		if (Count > maxSize) {
			base.Dequeue();
		}
	}
}
