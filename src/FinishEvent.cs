/*
 * Notification payload naming the blob that reached the finish trigger.
 */
using Bloop;

public class FinishEvent
{
	public Blob m_blob;

	public FinishEvent(Blob p_blob)
	{
		m_blob = p_blob;
	}
}
