/*
 * Computes NGUI UV rectangles for icons packed into several texture sheets, using sheet metadata
 * held in LitJson data. The icon ID divided by the per-sheet count picks the sheet, and the
 * remainder picks the frame. The frame's pixel box is then divided by the sheet size, with y and
 * height negated.
 */
using UnityEngine;

public class KSpriteUtl {

	//for inventory icon,  seems this id is different with hero UV ID
	public static Rect sGetHeroUV( int iconID, bool isInventoryIcon, int splitNum, LitJson.JsonData jsonData )
	{
		Rect uv = new Rect(0, 0, 0, 0);
        int textureID = iconID / splitNum; //600/64 = 9
        LitJson.JsonData jsonData_QuadFrame = jsonData[textureID];
		float textureWidth = jsonData_QuadFrame["meta"]["size"]["w"].toInt();
		float textureHeight = jsonData_QuadFrame["meta"]["size"]["h"].toInt();
		Vector2 textureVector =new Vector2(textureWidth, textureHeight);
        // Frame index inside the sheet, e.g. 600 % 64 = 24.
        int quadId = iconID % splitNum;
		float x = jsonData_QuadFrame["frames"][quadId]["frame"]["x"].toInt();
		float y = jsonData_QuadFrame["frames"][quadId]["frame"]["y"].toInt();
		float w = jsonData_QuadFrame["frames"][quadId]["frame"]["w"].toInt();
		float h = jsonData_QuadFrame["frames"][quadId]["frame"]["h"].toInt();
        if (isInventoryIcon)
        {
            // Inventory icons crop the frame to an 80 by 80 box placed 80% of the spare width
            // across and at the bottom of the frame's height; a 100 by 100 frame at (0,0) becomes
            // x=16, y=20, w=h=80.
            int clipTamp = 80;
            x += (w - clipTamp) * 0.8f;
            y += h - clipTamp;
            w = clipTamp;
            h = clipTamp;
        }

        // Converts pixels to fractions of the sheet; continuing the example on a 512 by 512 sheet
        // gives x=0.03125, y=-0.0390625, width=0.15625, height=-0.15625.
        x = x / textureWidth;
		y = -(y / textureHeight);
		w =  w / textureWidth;
		h =  -(h / textureHeight);

		uv.x = x;
		uv.y = y;
		uv.width = w;
		uv.height = h;
        // Read only for the debug log line below.
        int curId = jsonData_QuadFrame["frames"][quadId]["id"].toInt();
        Debug.Log("Hero TextureID:" + textureID + ",size:" + textureVector + ", uv:" + uv + ", id:" + curId);
		return uv;
	}


	/// <summary>
	/// Same lookup as sGetHeroUV without the inventory crop.
	/// </summary>
	public static Rect sGetIconUV( int iconID, int splitNum, LitJson.JsonData jsonData ) 
	{
		Rect uv = new Rect(0, 0, 0, 0);
        int textureID = iconID / splitNum;
        LitJson.JsonData jsonData_QuadFrame = jsonData[textureID];
		float textureWidth = jsonData_QuadFrame["meta"]["size"]["w"].toInt();
		float textureHeight = jsonData_QuadFrame["meta"]["size"]["h"].toInt();
		Vector2 textureVector =new Vector2(textureWidth, textureHeight);
        int quadId = iconID % splitNum;
		float x = jsonData_QuadFrame["frames"][quadId]["frame"]["x"].toInt();
		float y = jsonData_QuadFrame["frames"][quadId]["frame"]["y"].toInt();
		float w = jsonData_QuadFrame["frames"][quadId]["frame"]["w"].toInt();
		float h = jsonData_QuadFrame["frames"][quadId]["frame"]["h"].toInt();

		x = x / textureWidth;
		y = -(y / textureHeight);
		w =  w / textureWidth;
		h =  -(h / textureHeight);

		uv.x = x;
		uv.y = y;
		uv.width = w;
		uv.height = h;
        int curId = jsonData_QuadFrame["frames"][quadId]["id"].toInt();
        Debug.Log("Icon TextureID:" + textureID + ",size:" + textureVector + ", uv:" + uv + ", id:" + curId);
		return uv;
	}
}
