/*
 * Emits one burst of exactly its M5's particle count, then, one second after the first particle
 * collision, hands every particle position to that M5's AllChildExp and destroys itself.
 */
using UnityEngine;

public class M5_Particle : MonoBehaviour {
    private bool isExp;//是否已经爆炸

    private M5 _mother;

	void Awake(){
		particleEmitter.emit = false;
		isExp = false;
	}

	public void Init (M5 mother) {
        particleEmitter.minEmission = mother.particleCnt;
        particleEmitter.maxEmission = mother.particleCnt;
        particleEmitter.rndVelocity = new Vector3(mother.particleRange, 100, 0);
        _mother = mother;
        Explo();
	}
	
	//爆炸
	void Explo () {
        particleEmitter.emit = true;//爆炸射出粒子对象
    }


	void OnParticleCollision(GameObject other) {
		// The flag means later collisions schedule nothing more.
		if(!isExp){
			Invoke("ShowPos",1);
			isExp = true;//防止多次输出
		}
	}

	void ShowPos(){
		Particle[] particleArr = particleEmitter.particles;
		Vector3[] posArr = new Vector3[particleArr.Length];  
		for(int i=0;i<particleArr.Length;i++){
			posArr[i] = particleArr[i].position;
		}
		if(_mother != null){
			_mother.AllChildExp(posArr);
		}
		Destroy(gameObject);
	}
}
