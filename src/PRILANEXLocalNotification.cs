/*
 * Carries one integer Android notification id, which is zero until assigned.
 */
using UnityEngine;



public class PRILANEXLocalNotification{
	
	public int androidNotificationId;
	
	
}
