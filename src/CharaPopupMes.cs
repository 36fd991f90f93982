/*
 * Every 0.2 seconds, rebuilds the TextMesh for character App.selectPopupCharaID. It first adds a
 * title line, picked from column 7 by evolution stage. When the character's count is -1, it then
 * adds the column 9 message filled with the preceding character's title. Otherwise it adds the
 * column 8 message with cost, owned count and title filled in.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;
using SylaRiaFramework;

public class CharaPopupMes : MonoBehaviour
{
	private TextMesh uText;
	private int evo;
	private string nowEvo = string.Empty;

	void Start ()
	{
		uText = GetComponent<TextMesh> ();
		StartCoroutine (IUpdate());
	}

	private IEnumerator IUpdate ()
	{
		while (true) {
			yield return new WaitForSeconds (0.2f);

			StringBuilder tmp = new StringBuilder ();
			// Maps the stage suffix to a title index: "" gives 0, "v1_" gives 1, "v2_" gives 2.
			// Any other result leaves evo at its value from the previous pass.
			nowEvo = App.JudgeCharaEvo (App.selectPopupCharaID);
			switch (nowEvo) {
			case "":
				evo = 0;
				break;
			case "v1_":
				evo = 1;
				break;
			case "v2_":
				evo = 2;
				break;
			}

			string[] chara_title = App.chara [App.selectPopupCharaID] [7].Split ('|');

			tmp.AppendLine (chara_title [evo]);
			if (App.charaNum [App.selectPopupCharaID] == -1) {
				// Reuses evo for the character one ID lower, so chara_title2 comes from that
				// character's own stage.
				nowEvo = App.JudgeCharaEvo (App.selectPopupCharaID - 1);
				switch (nowEvo) {
				case "":
					evo = 0;
					break;
				case "v1_":
					evo = 1;
					break;
				case "v2_":
					evo = 2;
					break;
				}
				string[] chara_title2 = App.chara [App.selectPopupCharaID - 1] [7].Split ('|');
				tmp.AppendLine (App.Rep(App.chara [App.selectPopupCharaID] [9]).Replace ("%chara_title%", chara_title2 [evo]));
			} else {
				BigDecimal baseCost = 0;
				BigDecimal baseBonus = 0;
				long diffnum = App.charaNum [App.selectPopupCharaID];

				BigDecimal.TryParse (App.chara [App.selectPopupCharaID] [2], ref baseCost);
				BigDecimal.TryParse (App.chara [App.selectPopupCharaID] [(int)CHARA_CSV.BONUS], ref baseBonus);

				// The base price from column 2 is passed through Calc.CostChara with the owned
				// count. A failed parse leaves the base at 0.
				baseCost = Calc.CostChara (baseCost, diffnum, App.selectPopupCharaID);
				tmp.AppendLine (App.Rep(App.chara [App.selectPopupCharaID] [8]).Replace ("%chara_cost%", BigDecimal.DecimalToString (baseCost)).Replace ("%chara_have%", string.Empty + diffnum).Replace ("%chara_title%", chara_title [evo]));
			}
			uText.text = tmp.ToString ();
		}
	}
	
}
