using UnityEngine;

public partial class Enemy : GameObj {
	
	public float attackRange;
	public float attackPercent;
	public float wakeRange;
	public float sleepRange;
	public float shootAngle;
	public float rewardRatio;

	private int coinCount = 10;
	private float xp = 10f;
	
	public static int AI_DIE = 1;
	public static int AI_INTRO = 2;
	public static int AI_IDLE= 3;
	public static int AI_ATTACK0 = 5;
	public static int AI_ATTACK1 = 6;
	public static int AI_ATTACK2 = 7;
	public static int AI_ATTACK3 = 8;
	public static int AI_ATTACK4 = 9;
	
	public static int ENEMYPLANE1 = 2000;
	public static int ENEMYPLANE2 = 2010;
	public static int ENEMYTROOPER = 2020;
	
	public static int ENEMYTRAILER = 2030;
	public static int ENEMYCHOPPER = 2040;
	public static int ENEMYTURRETBULLET = 2050;
	public static int ENEMYTURRET3WAY = 2060;
	public static int ENEMYTURRETLASER = 2070;
	public static int ENEMYTURRETRING = 2080;
	public static int ENEMYRING1 = 2090;
	public static int ENEMYRING2 = 2100;
	
	public static int BOSSCRUSHINATOR = 2110;
	public static int TURRETCRUSHINATOR = 2120;
	
	public static int ENEMYROCK1 = 2130;
	public static int ENEMYROCK2 = 2140;
	public static int ENEMYROCK3 = 2150;
	
	public static int ENEMYSPAWNER1 = 2160;
	public static int ENEMYMINERROBOT1 = 2170;
	public static int ENEMYMINERSHIP1 = 2180;
	
	public static int BOSSTERRIVORE = 2190;
	public static int BOSSTERRIVOREPART = 2210;

	public static int ENEMYTANK1 = 2220;
	public static int ENEMYBOMBER1 = 2230;
	public static int ENEMYTOWER1 = 2240;
	public static int ENEMYTURRETTOWER = 2250;
	

	public static int BOSSBLACKBIRD = 2260;
	public static int ENEMYBRAIN = 2280;

	public static int BOSSKOJORIUS = 2290;
	public static int BOSSKOJORIUSPART = 2300;

	public static int ENEMYSKYBREAKER = 2310;
	public static int ENEMYSKYBREAKERSUPER = 2320;
	public static int ENEMYCRUISER1 = 2330;
	public static int ENEMYHUNTER1 = 2340;
	public static int ENEMYHUNTERBLACK = 2350;
	public static int ENEMYPLANE3 = 2360;
	public static int ENEMYSKYBREAKERSPAWNER = 2370;
	public static int ENEMYSKYBREAKERBEAM = 2380;
	
	public static int BOSSHALCYON = 2390;
	public static int BOSSHALCYONSQUID = 2400;
	public static int BOSSHALCYONTURRET = 2410;
	public static int ENEMYSUPERSPAWNER = 2420;
	public static int ENEMYBIGWORM = 2450;
	public static int ENEMYSMALLWORM = 2470;
	public static int ENEMYINSECT1 = 2490;
	
	public static int BOSSPROTOHYDRA = 2510;
	
	public static int ENEMYSNAKE1 = 2530;
	public static int ENEMYSNAKE1PART = 2540;
	public static int ENEMYSNAKE1SPIN = 2550;
	
	public static int ENEMYBOULDER1 = 2560;
	public static int ENEMYBOULDER2 = 2570;
	public static int ENEMYWATCHER1 = 2580;
	
	public static int BOSSMALICE = 2600;
	public static int BOSSMALICEHELPER1 = 2620;
	public static int BOSSMALICEHELPER2 = 2630;
	
	public static int BOSSRECYCLER = 2650;
	public static int BOSSRECYCLERBOT = 2660;
	public static int BOSSRECYCLERTRASH = 2670;
	public static int BOSSRECYCLERTRAIN = 2680;
	
	public static int ENEMYBUBBLE1 = 2700;
	public static int ENEMYBUBBLE2 = 2710;
	public static int ENEMYBUBBLE3 = 2720;
	public static int ENEMYBUBBLE4 = 2730;
	public static int ENEMYBABY = 2740;
	public static int ENEMYVULPRAWN = 2760;
	public static int ENEMYGUKI = 2780;
	
	public static int BOSSGREATONE = 2800;
	public static int BOSSGREATWORM = 2810;
	public static int BOSSGREATHELPER = 2820;
	public static int ENEMYWORMPURPLE = 2830;
	public static int ENEMYWORMPURPLEPART = 2840;
	public static int ENEMYWORMPURPLESPIN = 2850;
	
	public static int ENEMYSWARMBIG = 2860;
	public static int ENEMYSWARMSMALL = 2870;
	
	public static int BOSSBEHEMOTH = 2890;
	public static int BOSSBEHEMOTHPART = 2900;
	public static int BOSSBEHEMOTHSPAWNER = 2910;
	public static int BOSSBEHEMOTHTURRETSMALL = 2920;
	public static int BOSSBEHEMOTHTURRETLARGE = 2930;
	public static int BOSSBEHEMOTHTURRETMISSILE = 2940;
	public static int BOSSBEHEMOTHTHRUSTER = 2950;
	public static int BOSSBEHEMOTHMONSTER = 2960;
}
