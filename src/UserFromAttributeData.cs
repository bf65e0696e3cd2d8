/*
 * Plain data holder for three public string fields, with no logic of its own.
 */
using UnityEngine;

public class UserFromAttributeData {

	public string fromCode;
	public string fromParam;
	public string fromAffiliate;

	public void printData() {
	}

}
