/*
 * Supplies the list of available notification strings to callers.
 */
using System.Collections.Generic;

public interface INotifications
{
	List<string> GetAvailableNotifications();
}
